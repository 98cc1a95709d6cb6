using UnityEngine;

public static class MonoBehaviourExt
{
	/// <summary>
	/// Adds the component and returns the instance.
	/// </summary>
	/// <returns>The component.</returns>
	/// <typeparam name="Type">The 1st type parameter.</typeparam>
	public static Type AddComponent<Type>(this MonoBehaviour self) where Type : Component
	{
		// Lets callers add a component without going through gameObject.
		return self.gameObject.AddComponent<Type>();
	}

	/// <summary>
	/// Returns Component with given type of the GameObject. It is added if it not exits.
	/// </summary>
	/// <returns>The component.</returns>
	public static Type UseComponent<Type>(this MonoBehaviour self) where Type : Component
	{
		// Forwards to the GameObject extension of the same name.
		return self.gameObject.UseComponent<Type>();
	}
}
