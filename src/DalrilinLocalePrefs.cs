/// <summary>
/// Keeps a language code, "en" until set, on a static instance; setting Language marks that
/// instance dirty.
/// </summary>
public class DalrilinLocalePrefs : IPrefs
{
    public string language = "en";

    private static DalrilinLocalePrefs instance = new DalrilinLocalePrefs();
    public static DalrilinLocalePrefs Instance { get { return instance; } }

    public static string Language { get { return instance.language; } set { instance.Dirty = true; instance.language = value; } }
}
