using UnityEngine;

/// <summary>
/// Scene object holding app version data; kept across scene loads.
/// </summary>
public class Dalrilin : MonoBehaviour
{
	private static Dalrilin instance;

	/// <summary>
	/// The version.
	/// </summary>
	[SerializeField()]
	private string version = string.Empty;

	/// <summary>
	/// The version code.
	/// </summary>
	[SerializeField()]
	private int versionCode = 0;

	/// <summary>
	/// The bundle identifier.
	/// </summary>
	[SerializeField()]
	private string bundleIdentifier = string.Empty;

	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static Dalrilin Instance
	{
		get {
			if (Dalrilin.instance == null) {
				// Found lazily in the scene; the first access throws if no Dalrilin object exists.
				Dalrilin.instance = FindObjectOfType<Dalrilin>();

				if (Dalrilin.instance == null) {
					throw new UnityException("Dalrilin object not found.");
				}
			}

			DontDestroyOnLoad(Dalrilin.instance.gameObject);

			return Dalrilin.instance;
		}
	}

	/// <summary>
	/// Gets the platform.
	/// </summary>
	/// <value>The platform.</value>
	public static string Platform
	{
		get {
			// Fixed value; DalrilinAd formats its config name with it.
			return "Android Google";
		}
	}

	/// <summary>
	/// Gets the version.
	/// </summary>
	/// <value>The version.</value>
	public static string Version
	{
		get {
			return Dalrilin.Instance.version;
		}
	}

	/// <summary>
	/// Gets the version code.
	/// </summary>
	/// <value>The version code.</value>
	public static int VersionCode
	{
		get {
			return Dalrilin.Instance.versionCode;
		}
	}

	/// <summary>
	/// Gets the bundle identifier.
	/// </summary>
	/// <value>The bundle identifier.</value>
	public static string BundleIdentifier
	{
		get {
			return Dalrilin.Instance.bundleIdentifier;
		}
	}

	/// <summary>
	/// Gets the P n token.
	/// </summary>
	/// <value>The P n token.</value>
	public static string PNToken
	{
		get {
			// Always empty.
			return string.Empty;
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
	}

	void Start ()
	{
	}
}
