// Stand-in for the Unity engine (UnityEngine): plain, no rendering.
namespace UnityEngine
{
	/// <summary>
	/// Base of the game's scripts. Messages (Awake, Start, Update, ...) are found by name by the PlayerLoop.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
	}
}
