/*
 * A static front end for coins, gems, energy and collectibles, whose values live in CurrencyPrefs.
 * The try-spend methods check the balance, report the spend to Stats and write the new value
 * through the setters. The coin and gem setters report gains to Stats and raise the matching
 * changed event. Energy has two switches in CurrencyPrefs: once disabled, the getter reports
 * int.MaxValue, and once the limit is increased, it grows by a configured amount.
 */
using System;

public class Currency : SingletonBehaviour<Currency>
{
  public class Config
  {
    public int energyLimit;
    public int energyLimitIncrease;
    public int energyDefault;

    public int coinsDefault;
    public int gemsDefault;

    public CurrencyPack[] coinPacks;
    public CurrencyPack[] gemPacks;
    public struct CurrencyPack
    {
      public int amount;
      public int bonus;
      public bool isTopDeal;

      public int price;
      public CurrencyType priceType;
    }

    public Reward[] freeGemRewards;
    public class Reward
    {
      public string type;
      public int amount;
    }
  }
  public static Config config = new Config();

  static CollectiblesProxy collectiblesProxy = new CollectiblesProxy();

  public static event Callback OnCoinsChanged = delegate { };
  public static event Callback OnGemsChanged = delegate { };
  public static event Callback OnEnergyChanged = delegate { };


  public static bool TrySpendCoins(int x)
  {
    int coins = CurrencyPrefs.Coins;
    coins -= x;
    // A short balance fails and changes nothing. Spending exactly the balance leaves 0 and
    // succeeds.
    if(coins < 0)
      return false;

    Stats.CoinsSpent(x);

    // Writing through the Coins setter raises OnCoinsChanged. The value went down, so no gain is
    // recorded.
    Coins = coins;
    return true;
  }
  public static bool TrySpendGems(int x)
  {
    int gems = CurrencyPrefs.Gems;
    gems -= x;
    if(gems < 0)
      return false;

    Stats.GemsSpent(x);

    Gems = gems;
    return true;
  }
  public static bool TrySpendEnergy(int x)
  {
    int energy = Energy;
    // A reading of -1 succeeds without deducting or recording anything.
    if(energy == -1)
      return true;

    energy -= x;
    if(energy < 0)
      return false;

    Stats.EnergySpent(x);

    Energy = energy;
    return true;
  }
  public static int Coins
  {
    get
    {
      return CurrencyPrefs.Coins;
    }
    set
    {
      int coins = CurrencyPrefs.Coins;
      // Only increases are recorded as collected. For example, going from 50 to 80 records 30, and
      // decreases are recorded by the spend methods.
      if(value > coins)
        Stats.CoinsCollected(value - coins);
      CurrencyPrefs.Coins = value;

      OnCoinsChanged();
    }
  }
  public static int Gems
  {
    get
    {
      return CurrencyPrefs.Gems;
    }
    set
    {
      int gems = CurrencyPrefs.Gems;
      if(value > gems)
        Stats.GemsCollected(value - gems);
      CurrencyPrefs.Gems = value;

      OnGemsChanged();
    }
  }
  public static int Energy
  {
    get
    {
      // While energy is disabled, reads return int.MaxValue, so TrySpendEnergy always finds
      // enough.
      if(CurrencyPrefs.EnergyDisabled)
        return int.MaxValue;

      return CurrencyPrefs.Energy;
    }
    set
    {
      // The new value is clamped to the current limit. For example, with limit 5 and increase 3, a
      // raised limit of 8 turns a set of 10 into 8.
      CurrencyPrefs.Energy = Math.Min(value, EnergyLimit);
      OnEnergyChanged();
    }
  }
  public static CollectiblesProxy Collectibles
  {
    get
    {
      return collectiblesProxy;
    }
  }

  public static int EnergyLimit
  {
    get
    {
      int energyLimit = config.energyLimit;
      if(CurrencyPrefs.EnergyLimitIncreased)
        energyLimit += config.energyLimitIncrease;
      return energyLimit;
    }
  }

  public static int CoinModifier
  {
    get
    {
      return CurrencyPrefs.CoinModifier;
    }
    set
    {
      CurrencyPrefs.CoinModifier = value;
    }
  }

  public static bool CanAfford(int currency, CurrencyType currencyType, int collectibleID = 0)
  {
    if(currencyType == CurrencyType.Coins)
      return Coins >= currency;
    if(currencyType == CurrencyType.Gems)
      return Gems >= currency;
    if(currencyType == CurrencyType.Collectible)
      return Collectibles[collectibleID] >= currency;
    // Any other currency type counts as unaffordable.
    return false;
  }

  public static void IncreaseEnergyLimit()
  {
    CurrencyPrefs.EnergyLimitIncreased = true;
    OnEnergyChanged();
  }
  public static void DisableEnergy()
  {
    CurrencyPrefs.EnergyDisabled = true;
    OnEnergyChanged();
  }
  
  public class CollectiblesProxy
  {
    public int this[int ix] 
    {
      get
      {
        // Reads and writes the saved collectibles list directly, so ix must be a valid index into
        // it.
        return CurrencyPrefs.Collectibles[ix];
      }
      set
      {
        CurrencyPrefs.Collectibles[ix] = value;
      }
    }
  }
}
