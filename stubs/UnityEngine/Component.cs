// Stand-in for the Unity engine (UnityEngine): plain, no rendering.
namespace UnityEngine
{
	/// <summary>
	/// Base of everything attached to a GameObject. Its name is the GameObject's name.
	/// </summary>
	public class Component : Object
	{
		internal bool awoken;
		internal bool enableSent;
		internal bool started;

		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		// Unity 4 shortcuts.
		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		internal override string GetName() { return gameObject.name; }
		internal override void SetName(string value) { gameObject.name = value; }

		/// <summary>Whether the component counts as enabled (only Behaviours can be switched off).</summary>
		internal virtual bool IsEnabled
		{
			get { return true; }
		}
	}
}
