/// <summary>
/// Stores three on/off audio switches, all true by default, and three volumes starting at 1 on one
/// static instance; each static property reads the instance field directly, and each setter sets
/// Dirty before storing the value, with no clamping of volumes.
/// </summary>
public class DalrilinAudioPrefs : IPrefs
{
    public bool music = true;

    public bool sound = true;

    public bool voice = true;

    public float musicVolume = 1f;

    public float soundVolume = 1f;

    public float voiceVolume = 1f;

    /// <summary>
    /// Created with the class and never reassigned, so the static properties never meet a null
    /// instance.
    /// </summary>
    private static DalrilinAudioPrefs instance = new DalrilinAudioPrefs();
    public static DalrilinAudioPrefs Instance { get { return instance; } }

    public static bool Music { get { return instance.music; } set { instance.Dirty = true; instance.music = value; } }

    public static bool Sound { get { return instance.sound; } set { instance.Dirty = true; instance.sound = value; } }

    public static bool Voice { get { return instance.voice; } set { instance.Dirty = true; instance.voice = value; } }

    public static float MusicVolume { get { return instance.musicVolume; } set { instance.Dirty = true; instance.musicVolume = value; } }

    public static float SoundVolume { get { return instance.soundVolume; } set { instance.Dirty = true; instance.soundVolume = value; } }

    public static float VoiceVolume { get { return instance.voiceVolume; } set { instance.Dirty = true; instance.voiceVolume = value; } }
}
