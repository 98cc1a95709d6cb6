/*
 * Plays music, sound effects and voice clips by adding an AudioSource component for each playback,
 * either to the singleton's object or to a given GameObject. Awake indexes the inspector clip
 * lists by clip name, so the name-based overloads depend on it having run. Each new source takes
 * its mute flag and volume from DalrilinAudioPrefs through the static properties. It is then
 * recorded in a per-category list, so later setter calls reach sources already playing.
 * Non-looping sounds and every voice are destroyed after their clip length, while music always
 * loops and is not destroyed here.
 */
using System.Collections.Generic;
using UnityEngine;

public class DalrilinAudio : DalrilinSingleton<DalrilinAudio>
{
    /// <summary>
    /// Filled in the inspector; Awake copies these into the name-keyed dictionaries below, keyed by
    /// each clip's name.
    /// </summary>
    public List<AudioClip> listMusic = new List<AudioClip>();
    public List<AudioClip> listSound = new List<AudioClip>();
    public List<AudioClip> listVoice = new List<AudioClip>();

    public float autoDestroyInterval = 10.0f;
    
    /// <summary>
    /// Sources are appended and never removed here; a source destroyed after its clip ends stays in
    /// the list as an entry that compares equal to null, which is why every setter loop skips
    /// nulls.
    /// </summary>
    private List<AudioSource> sourcesMusic = new List<AudioSource>();
    private List<AudioSource> sourcesSound = new List<AudioSource>();
    private List<AudioSource> sourcesVoice = new List<AudioSource>();

    /// <summary>
    /// Built once in Awake; two clips in one list with the same name make Dictionary.Add throw
    /// there.
    /// </summary>
    private Dictionary<string, AudioClip> clipsMusic = new Dictionary<string, AudioClip>();
    private Dictionary<string, AudioClip> clipsSound = new Dictionary<string, AudioClip>();
    private Dictionary<string, AudioClip> clipsVoice = new Dictionary<string, AudioClip>();



    public static bool Music
    {
        get
        {
            return DalrilinAudioPrefs.Music;
        }

        set
        {
            // The preference is stored before the loop, so sources created later also read the new
            // state through the getter.
            DalrilinAudioPrefs.Music = value;

            for (int i = 0; i < Instance.sourcesMusic.Count; i++)
            {
                if (Instance.sourcesMusic[i] == null)
                    continue;

                // Muting leaves playback running silently, so switching back on is heard at the
                // clip's current position rather than restarting it.
                Instance.sourcesMusic[i].mute = !value;
            }
        }
    }
    
    public static bool Sound
    {
        get
        {
            return DalrilinAudioPrefs.Sound;
        }

        set
        {
            DalrilinAudioPrefs.Sound = value;

            for (int i = 0; i < Instance.sourcesSound.Count; i++)
            {
                if (Instance.sourcesSound[i] == null)
                    continue;

                Instance.sourcesSound[i].mute = !value;
            }
        }
    }
    
    public static bool Voice
    {
        get
        {
            return DalrilinAudioPrefs.Voice;
        }

        set
        {
            DalrilinAudioPrefs.Voice = value;

            for (int i = 0; i < Instance.sourcesVoice.Count; i++)
            {
                if (Instance.sourcesVoice[i] == null)
                    continue;

                Instance.sourcesVoice[i].mute = !value;
            }
        }
    }
    
    public static float MusicVolume
    {
        get
        {
            return DalrilinAudioPrefs.MusicVolume;
        }

        set
        {
            // The value is passed to each source as is, with no range check in this class.
            DalrilinAudioPrefs.MusicVolume = value;

            for (int i = 0; i < Instance.sourcesMusic.Count; i++)
            {
                if (Instance.sourcesMusic[i] == null)
                    continue;

                Instance.sourcesMusic[i].volume = value;
            }
        }
    }
    
    public static float SoundVolume
    {
        get
        {
            return DalrilinAudioPrefs.SoundVolume;
        }

        set
        {
            DalrilinAudioPrefs.SoundVolume = value;

            for (int i = 0; i < Instance.sourcesSound.Count; i++)
            {
                if (Instance.sourcesSound[i] == null)
                    continue;

                Instance.sourcesSound[i].volume = value;
            }
        }
    }

    public static float VoiceVolume
    {
        get
        {
            return DalrilinAudioPrefs.VoiceVolume;
        }

        set
        {
            DalrilinAudioPrefs.VoiceVolume = value;

            for (int i = 0; i < Instance.sourcesVoice.Count; i++)
            {
                if (Instance.sourcesVoice[i] == null)
                    continue;

                Instance.sourcesVoice[i].volume = value;
            }
        }
    }
 
    public static AudioSource Play(string name, bool loop = false)
    {
        try
        {
            // Any exception in the lookup or the call, such as an unknown key, is caught and
            // reported as a missing sound, returning null.
            return Play(Instance.gameObject, Instance.clipsSound[name], loop);
        }
        catch
        {
            Debug.LogError("Missing sound: " + name);
            return null;
        }
    }
    
    public static AudioSource Play(GameObject gameObject, string name, bool loop = false)
    {
        // Unlike the overload without a GameObject, this one checks the key first instead of
        // catching an exception.
        if (!Instance.clipsSound.ContainsKey(name))
        {
            Debug.LogError("Missing sound: " + name);
            return null;
        }

        return Play(gameObject, Instance.clipsSound[name], loop);
    }
    
    public static AudioSource Play(AudioClip clip, bool loop = false)
    {
        return Play(Instance.gameObject, clip, loop);
    }
    
    /// <summary>
    /// Sound sources are kept in sourcesSound, so later Sound or SoundVolume changes reach clips
    /// already playing.
    /// </summary>
    public static AudioSource Play(GameObject gameObject, AudioClip clip, bool loop = false)
    {
        if (clip == null)
            return null;
        
        // A new component per call lets several sounds overlap on one object; the GameObject
        // passed in owns it, so destroying that object ends the sound early.
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.mute = !Sound;
        source.volume = SoundVolume;
        source.loop = loop;
        source.Play();

        Instance.sourcesSound.Add(source);

        // The delayed Destroy removes the component once the clip finishes, for example 2.5
        // seconds after this call for a 2.5 second clip; looping sources are left in place.
        if (!loop)
            Destroy(source, clip.length);

        return source;
    }
    
    public static AudioSource PlayMusic(string name)
    {
        if (!Instance.clipsMusic.ContainsKey(name))
        {
            Debug.LogError("Missing music: " + name);
            return null;
        }
        
        return PlayMusic(Instance.clipsMusic[name]);
    }
    
    public static AudioSource PlayMusic(AudioClip clip)
    {
        if (clip == null)
            return null;
        
        // Music sources go on the singleton's own object and loop, so starting a second track adds
        // a second playing source rather than replacing the first.
        AudioSource source = Instance.AddComponent<AudioSource>();
        source.clip = clip;
        source.mute = !Music;
        source.volume = MusicVolume;
        source.loop = true;
        source.Play();

        Instance.sourcesMusic.Add(source);
        
        return source;
    }
    
    public static bool IsMusicPlaying(string name)
    {
        // A name missing from clipsMusic makes the indexer throw KeyNotFoundException; a known
        // name gives true while any recorded, not destroyed music source holds that clip, muted or
        // not.
        foreach (AudioSource source in Instance.sourcesMusic)
        {
            // A destroyed source compares equal to null in Unity and is skipped, since reading clip on
            // it throws.
            if (source != null && source.clip == Instance.clipsMusic[name])
                return true;
        }
        
        return false;
    }
    
    public static AudioSource PlayVoice(string name)
    {
        if (!Instance.clipsVoice.ContainsKey(name))
        {
            Debug.LogError("Missing voice: " + name);
            return null;
        }
        
        return PlayVoice(Instance.clipsVoice[name]);
    }
    
    public static AudioSource PlayVoice(AudioClip clip)
    {
        if (clip == null)
            return null;
        
        // Voice sources also live on the singleton and never loop, so each is destroyed after its
        // clip length below.
        AudioSource source = Instance.AddComponent<AudioSource>();
        source.clip = clip;
        source.mute = !Voice;
        source.volume = VoiceVolume;
        source.loop = false;
        source.Play();

        Instance.sourcesVoice.Add(source);
        
        Destroy(source, clip.length);
        
        return source;
    }

    private void Awake()
    {
        // Keys come from each AudioClip's name, so strings passed to Play, PlayMusic and PlayVoice
        // must match those names exactly.
        foreach (AudioClip clip in listMusic)
            clipsMusic.Add(clip.name, clip);
        
        foreach (AudioClip clip in listSound)
            clipsSound.Add(clip.name, clip);
        
        foreach (AudioClip clip in listVoice)
            clipsVoice.Add(clip.name, clip);
    }
}
