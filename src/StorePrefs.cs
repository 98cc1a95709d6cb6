/// <summary>
/// Saved store state, indexed by power-up, extra or character id. Every setter marks the instance
/// dirty so the change is saved; the list getters do too, because callers change the lists in
/// place.
/// </summary>
public class StorePrefs : IPrefs
{
    /// <summary>
    /// Keeps one static instance whose public fields hold the state, with static properties that
    /// route every read and write through it. The lists are SmartLists, so an id never stored reads
    /// as false or 0, and writing a new id grows the list up to it.
    /// </summary>
    public SmartList<bool> isPowerUpUnlocked = new SmartList<bool>();
    public SmartList<int> powerUpAmount = new SmartList<int>();
    public SmartList<int> powerUpRank = new SmartList<int>();
    public SmartList<bool> isExtraPurchased = new SmartList<bool>();
    public SmartList<bool> isCharacterUnlocked = new SmartList<bool>();
    /// <summary>
    /// The selected character's id; 0 until a setter changes it.
    /// </summary>
    public int characterID;

    /// <summary>
    /// Every static property reads and writes this one object, and nothing here replaces it.
    /// </summary>
    private static StorePrefs instance = new StorePrefs();

    public static StorePrefs Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// A list setter swaps the whole list; anyone still holding the old list edits an object the
    /// instance no longer holds.
    /// </summary>
    public static SmartList<bool> IsPowerUpUnlocked
    {
        get
        {
            instance.Dirty = true;
            return instance.isPowerUpUnlocked;
        }
        set
        {
            instance.Dirty = true;
            instance.isPowerUpUnlocked = value;
        }
    }

    public static SmartList<int> PowerUpAmount
    {
        get
        {
            instance.Dirty = true;
            return instance.powerUpAmount;
        }
        set
        {
            instance.Dirty = true;
            instance.powerUpAmount = value;
        }
    }

    public static SmartList<int> PowerUpRank
    {
        get
        {
            instance.Dirty = true;
            return instance.powerUpRank;
        }
        set
        {
            instance.Dirty = true;
            instance.powerUpRank = value;
        }
    }

    public static SmartList<bool> IsExtraPurchased
    {
        get
        {
            instance.Dirty = true;
            return instance.isExtraPurchased;
        }
        set
        {
            instance.Dirty = true;
            instance.isExtraPurchased = value;
        }
    }

    public static SmartList<bool> IsCharacterUnlocked
    {
        get
        {
            instance.Dirty = true;
            return instance.isCharacterUnlocked;
        }
        set
        {
            instance.Dirty = true;
            instance.isCharacterUnlocked = value;
        }
    }

    public static int CharacterID
    {
        // Reading an int can't change the stored state, so only the setter marks dirty, unlike the
        // list getters.
        get { return instance.characterID; }
        set
        {
            instance.Dirty = true;
            instance.characterID = value;
        }
    }
}
