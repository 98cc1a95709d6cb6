/// <summary>
/// Holds the rating prompt's cooldown and its never-ask flag in one shared instance; the static
/// setters mark it Dirty before writing.
/// </summary>
public class RatePrefs : IPrefs {
	public int cooldown;
	public bool never;

	static RatePrefs instance = new RatePrefs();

	public static RatePrefs Instance {
		get {
			return instance;
		}
	}

	public static int Cooldown {
		get {
			return instance.cooldown;
		}
		set {
			instance.Dirty = true;
			instance.cooldown = value;
		}
	}

	public static bool Never {
		get {
			return instance.never;
		}
		set {
			instance.Dirty = true;
			instance.never = value;
		}
	}
}
