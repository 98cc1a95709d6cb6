/// <summary>
/// Keeps one modification time, starting at 0, on a static instance; setting TimeModified marks
/// that instance dirty.
/// </summary>
public class DalrilinConfigPrefs : IPrefs
{
    public int timeModified = 0;

    private static DalrilinConfigPrefs instance = new DalrilinConfigPrefs();
    public static DalrilinConfigPrefs Instance { get { return instance; } }

    public static int TimeModified { get { return instance.timeModified; } set { instance.Dirty = true; instance.timeModified = value; } }
}
