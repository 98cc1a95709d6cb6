/*
 * Keeps social account state on one static instance: an id and a name, a flag for a cancelled
 * game-service login, and highscores and achievements waiting to be sent. Each static setter marks
 * the instance dirty. The getters for the pending dictionary and list also mark it dirty, because
 * callers change those collections in place.
 */
using System.Collections.Generic;

public class DalrilinSocialPrefs : IPrefs
{
    public string id = string.Empty;

    public string name = string.Empty;

    public bool hasCancelledGameServiceLogin = false;

    /// <summary>
    /// Each key holds one score, so a second entry for the same key replaces the score through the
    /// indexer and throws through Add.
    /// </summary>
    public Dictionary<string, int> pendingHighscores = new Dictionary<string, int>();

    public List<string> pendingAchievements = new List<string>();

    private static DalrilinSocialPrefs instance = new DalrilinSocialPrefs();
    public static DalrilinSocialPrefs Instance { get { return instance; } }

    public static string Id { get { return instance.id; } set { instance.Dirty = true; instance.id = value; } }

    public static string Name { get { return instance.name; } set { instance.Dirty = true; instance.name = value; } }

    public static Dictionary<string, int> PendingHighscores { get { instance.Dirty = true; return instance.pendingHighscores; } set { instance.Dirty = true; instance.pendingHighscores = value; } }

    public static List<string> PendingAchievements { get { instance.Dirty = true; return instance.pendingAchievements; } set { instance.Dirty = true; instance.pendingAchievements = value; } }

    public static bool HasCancelledGameServiceLogin { get { return instance.hasCancelledGameServiceLogin; } set { instance.Dirty = true; instance.hasCancelledGameServiceLogin = value; } }
}
