/// <summary>
/// Static access layer over StorePrefs for power-ups, extras and characters, each indexed by ix.
/// Power-ups unlock with an amount of 3, are consumed one at a time and upgrade up to rank 5.
/// Extras and characters are flags, and the chosen character is a single stored ID. Config holds
/// store prices with a CurrencyType per price, plus offers.
/// </summary>
public class Store
{
    public static Config config = new Config();

    public static bool UnlockPowerUp(int ix)
    {
        // Returns false without touching the amount when already unlocked, so repeat calls do not
        // refill it.
        if (StorePrefs.IsPowerUpUnlocked[ix]) return false;
        StorePrefs.IsPowerUpUnlocked[ix] = true;
        StorePrefs.PowerUpAmount[ix] = 3;
        return true;
    }
    public static bool IsPowerUpUnlocked(int ix)
    {
        return StorePrefs.IsPowerUpUnlocked[ix];
    }
    public static int GetItemAmount(int ix)
    {
        return StorePrefs.PowerUpAmount[ix];
    }
    public static void AddItemAmount(int ix, int amount)
    {
        // No lower or upper bound is applied; a negative amount lowers the count.
        StorePrefs.PowerUpAmount[ix] += amount;
    }
    public static bool ConsumeItem(int ix)
    {
        // Returns false and leaves the amount alone when it is zero or below.
        if (StorePrefs.PowerUpAmount[ix] <= 0) return false;

        StorePrefs.PowerUpAmount[ix] -= 1;
        return true;
    }

    public static int GetRank(int ix)
    {
        return StorePrefs.PowerUpRank[ix];
    }
    public static void Upgrade(int ix)
    {
        if (!StorePrefs.IsPowerUpUnlocked[ix]) return;

        var rank = StorePrefs.PowerUpRank[ix];
        // Rank is capped at 5: rank 4 becomes 5, rank 5 stays. Locked power-ups are not upgraded
        // at all.
        if (rank >= 5) return;

        rank += 1;
        StorePrefs.PowerUpRank[ix] = rank;
    }

    public static bool IsExtraPurchased(int ix)
    {
        return StorePrefs.IsExtraPurchased[ix];
    }
    public static void PurchaseExtra(int ix)
    {
        // Index 0 is never marked purchased.
        if (ix == 0) return;

        StorePrefs.IsExtraPurchased[ix] = true;
    }

    public static bool IsCharacterUnlocked(int ix)
    {
        return StorePrefs.IsCharacterUnlocked[ix];
    }
    public static bool UnlockCharacter(int ix)
    {
        // Returns false when already unlocked, true only on the call that unlocks it.
        if (StorePrefs.IsCharacterUnlocked[ix]) return false;
        StorePrefs.IsCharacterUnlocked[ix] = true;
        return true;
    }
    public static void SetCharacter(int ix)
    {
        // Stores the index as given; no unlock check is made here.
        StorePrefs.CharacterID = ix;
    }
    public static int GetCharacter()
    {
        return StorePrefs.CharacterID;
    }

    public class Config
    {
        public int giftPrice;
        public PowerUp[] powerUps;
        public Extra[] extras;
        public Character[] characters;
        public Offer[] offers;

        public class PowerUp
        {
            public int id;
            public int[] prices;
            public CurrencyType[] priceTypes;
        }
        public class Extra
        {
            public int id;
            public int price;
            public CurrencyType priceType;
        }
        public class Character
        {
            public int id;
            public int valueA;
            public CurrencyType valueTypeA;
            public int valueB;
            public CurrencyType valueTypeB;
        }
        public class Offer
        {
            public int id;
            public string title;
            public string text;
            public int amount;
            public int[] price;
            public CurrencyType[] priceType;
        }
    }
}
