using UnityEngine;

public static class GameObjectExt
{
	/// <summary>
	/// Finds a child by a path relative to self ("a/b"), or null when there is none.
	/// </summary>
	public static GameObject FindChild(this GameObject self, string path)
	{
		Transform child = self.transform.FindChild(path);

		return child == null ? null : child.gameObject;
	}

	/// <summary>
	/// Returns the component of the given type, adding it first if the object has none.
	/// </summary>
	public static T UseComponent<T>(this GameObject self) where T : Component
	{
		T component = self.GetComponent<T>();

		if (component == null)
			component = self.AddComponent<T>();

		return component;
	}
}
