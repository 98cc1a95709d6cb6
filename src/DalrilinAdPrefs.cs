/// <summary>
/// Keeps a modification time and per-key integer counts on one static instance; each static setter
/// marks it dirty, and so does reading Occurances, because the returned dictionary can be changed
/// in place.
/// </summary>
public class DalrilinAdPrefs : IPrefs
{
    public int timeModified = 0;

    public SmartDictionary<string, int> occurances = new SmartDictionary<string, int>();

    private static DalrilinAdPrefs instance = new DalrilinAdPrefs();
    public static DalrilinAdPrefs Instance { get { return instance; } }

    public static int TimeModified { get { return instance.timeModified; } set { instance.Dirty = true; instance.timeModified = value; } }

    public static SmartDictionary<string, int> Occurances { get { instance.Dirty = true; return instance.occurances; } set { instance.Dirty = true; instance.occurances = value; } }
}
