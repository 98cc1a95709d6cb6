// Stand-in for the Unity engine (UnityEngine): plain, no rendering.
namespace UnityEngine
{
	/// <summary>
	/// A component that can be enabled and disabled; changes send OnEnable/OnDisable on active objects.
	/// </summary>
	public class Behaviour : Component
	{
		internal bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (gameObject != null) PlayerLoop.SyncComponent(this);
			}
		}

		internal override bool IsEnabled
		{
			get { return isEnabled; }
		}
	}
}
