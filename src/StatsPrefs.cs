/// <summary>
/// Holds lifetime game statistics as sixteen public int fields on one shared instance, exposed
/// through static properties. Every static setter sets the inherited Dirty flag before storing the
/// value, even when the new value equals the old one, so any write through a property marks the
/// prefs as changed. Writing a field directly through Instance skips that flag.
/// </summary>
public class StatsPrefs : IPrefs
{
    /// <summary>
    /// The counters are plain ints and additions through Stats are not bounded, so under default
    /// unchecked arithmetic a total past int.MaxValue wraps to a negative number.
    /// </summary>
    public int games;
    public int points;
    public int stars;
    public int levelsWon;
    public int levelsLost;
    public int matches;
    public int highestCombo;
    public int highestChain;
    /// <summary>
    /// RefreshStats in the settings popup formats this value as seconds.
    /// </summary>
    public int playTime;
    public int energySpent;
    public int coinsCollected;
    public int coinsSpent;
    public int gemsCollected;
    public int gemsSpent;
    public int powerUpsUsed;
    public int highscore;

    /// <summary>
    /// Created when the class is first used; this class never replaces it, so every static property
    /// reads and writes the same object.
    /// </summary>
    private static StatsPrefs instance = new StatsPrefs();

    /// <summary>
    /// Gives the shared object itself, for code that needs the instance rather than single values.
    /// </summary>
    public static StatsPrefs Instance
    {
        get { return instance; }
    }

    public static int Games
    {
        get { return instance.games; }
        set
        {
            // Dirty is set before the field, so the change is flagged even when the value is
            // unchanged; every setter below repeats the same two steps.
            instance.Dirty = true;
            instance.games = value;
        }
    }

    public static int Points
    {
        get { return instance.points; }
        set
        {
            instance.Dirty = true;
            instance.points = value;
        }
    }

    public static int Stars
    {
        get { return instance.stars; }
        set
        {
            instance.Dirty = true;
            instance.stars = value;
        }
    }

    public static int LevelsWon
    {
        get { return instance.levelsWon; }
        set
        {
            instance.Dirty = true;
            instance.levelsWon = value;
        }
    }

    public static int LevelsLost
    {
        get { return instance.levelsLost; }
        set
        {
            instance.Dirty = true;
            instance.levelsLost = value;
        }
    }

    public static int Matches
    {
        get { return instance.matches; }
        set
        {
            instance.Dirty = true;
            instance.matches = value;
        }
    }

    public static int HighestCombo
    {
        get { return instance.highestCombo; }
        set
        {
            instance.Dirty = true;
            instance.highestCombo = value;
        }
    }

    public static int HighestChain
    {
        get { return instance.highestChain; }
        set
        {
            instance.Dirty = true;
            instance.highestChain = value;
        }
    }

    public static int PlayTime
    {
        get { return instance.playTime; }
        set
        {
            instance.Dirty = true;
            instance.playTime = value;
        }
    }

    public static int EnergySpent
    {
        get { return instance.energySpent; }
        set
        {
            instance.Dirty = true;
            instance.energySpent = value;
        }
    }

    public static int CoinsCollected
    {
        get { return instance.coinsCollected; }
        set
        {
            instance.Dirty = true;
            instance.coinsCollected = value;
        }
    }

    public static int CoinsSpent
    {
        get { return instance.coinsSpent; }
        set
        {
            instance.Dirty = true;
            instance.coinsSpent = value;
        }
    }

    public static int GemsCollected
    {
        get { return instance.gemsCollected; }
        set
        {
            instance.Dirty = true;
            instance.gemsCollected = value;
        }
    }

    public static int GemsSpent
    {
        get { return instance.gemsSpent; }
        set
        {
            instance.Dirty = true;
            instance.gemsSpent = value;
        }
    }

    public static int PowerUpsUsed
    {
        get { return instance.powerUpsUsed; }
        set
        {
            instance.Dirty = true;
            instance.powerUpsUsed = value;
        }
    }

    /// <summary>
    /// Stats.Highscore writes here only on a strictly higher score.
    /// </summary>
    public static int Highscore
    {
        get { return instance.highscore; }
        set
        {
            instance.Dirty = true;
            instance.highscore = value;
        }
    }
}
