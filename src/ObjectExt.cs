/*
 * Copies a Unity object, keeping the source's exact name.
 */
using UnityEngine;

public static class ObjectExt
{
	public static T Clone<T>(this T self) where T : Object
	{
		T instance = (T)Object.Instantiate(self);
		instance.name = self.name;

		return instance;
	}
}
