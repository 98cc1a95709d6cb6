/// <summary>
/// Base of every saved prefs class. DalrilinPrefs finds the subclasses by reflection and saves the
/// ones marked Dirty. Dirty is a property, so it stays out of the saved JSON.
/// </summary>
public abstract class IPrefs
{
    public bool Dirty { get; set; }
}
