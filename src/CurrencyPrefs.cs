/// <summary>
/// Holds the player's currency save data in one static instance: coin and gem balances, energy
/// amount and flags, the coin modifier, social-page flags and collectible counts. Every static
/// setter marks the instance Dirty before writing. The Collectibles getter does too, because
/// callers change the list's elements through it, as the collectibles indexer in Currency does. The
/// other getters only read.
/// </summary>
public class CurrencyPrefs : IPrefs
{
  public int coins;
  public int gems;
  
	public int energy;
  public bool energyLimitIncreased;
  public bool energyDisabled;
  public int energyTime;

	/// <summary>
	/// Starts at 1, while the other value fields start at zero or false.
	/// </summary>
	public int coinModifier = 1;

  public bool hasLikedFacebookPage;
  public bool hasFollowedTwitterPage;
  public bool hasRewardedForFacebook;

	public SmartList<int> collectibles = new SmartList<int>();

  static CurrencyPrefs instance = new CurrencyPrefs();
  
  public static CurrencyPrefs Instance
  {
    get
    {
      return instance;
    }
  }

  public static int Coins
  {
    get
    {
      return instance.coins;
    }
    set
    {
      instance.Dirty = true;
      instance.coins = value;
    }
  }
  public static int Gems
  {
    get
    {
      return instance.gems;
    }
    set
    {
      instance.Dirty = true;
      instance.gems = value;
    }
  }
  public static int Energy
  {
    get
    {
      return instance.energy;
    }
    set
    {
      instance.Dirty = true;
      instance.energy = value;
    }
  }
  public static SmartList<int> Collectibles
  {
    get
    {
      instance.Dirty = true;
      return instance.collectibles;
    }
    set
    {
      instance.Dirty = true;
      instance.collectibles = value;
    }
  }
  public static bool EnergyLimitIncreased
  {
    get
    {
      return instance.energyLimitIncreased;
    }
    set
    {
      instance.Dirty = true;
      instance.energyLimitIncreased = value;
    }
  }
  public static bool EnergyDisabled
  {
    get
    {
      return instance.energyDisabled;
    }
    set
    {
      instance.Dirty = true;
      instance.energyDisabled = value;
    }
  }
  public static int EnergyTime
  {
    get
    {
      return instance.energyTime;
    }
    set
    {
      instance.Dirty = true;
      instance.energyTime = value;
    }
  }

  public static int CoinModifier
  {
    get
    {
      return instance.coinModifier;
    }
    set
    {
      instance.Dirty = true;
      instance.coinModifier = value;
    }
  }

  public static bool HasLikedFacebookPage
  {
    get
    {
      return instance.hasLikedFacebookPage;
    }
    set
    {
      instance.Dirty = true;
      instance.hasLikedFacebookPage = value;
    }
  }

  public static bool HasFollowedTwitterPage
  {
    get
    {
      return instance.hasFollowedTwitterPage;
    }
    set
    {
      instance.Dirty = true;
      instance.hasFollowedTwitterPage = value;
    }
  }

  public static bool HasRewardedForFacebook
  {
    get
    {
      return instance.hasRewardedForFacebook;
    }
    set
    {
      instance.Dirty = true;
      instance.hasRewardedForFacebook = value;
    }
  }
}
