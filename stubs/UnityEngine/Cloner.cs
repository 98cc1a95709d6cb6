// Stand-in for the Unity engine (UnityEngine): plain, no rendering.
#pragma warning disable SYSLIB0050 // IsSerializable / IsNotSerialized: Unity's rules use [Serializable] and [NonSerialized].
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Instantiate: copies a GameObject hierarchy with its components and their serialized fields
	/// (public or [SerializeField], of serializable types). Arrays, lists and [Serializable] classes are
	/// copied; references to objects inside the copied hierarchy point at the copies.
	/// </summary>
	internal static class Cloner
	{
		/// <summary>The copy's root is a root object placed at position/rotation (default: the original's world pose).</summary>
		public static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject;
			if (source == null) source = ((Component)original).gameObject;

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CopyObjects(source, map);
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				Component from = pair.Key as Component;
				if (from == null) continue;
				Component to = (Component)pair.Value;
				if (from is Transform)
				{
					Transform t = (Transform)to;
					t.localPosition = from.transform.localPosition;
					t.localRotation = from.transform.localRotation;
					t.localScale = from.transform.localScale;
					continue;
				}
				if (from is Behaviour) ((Behaviour)to).isEnabled = ((Behaviour)from).isEnabled;
				CopyFields(from, to, from.GetType(), map);
			}
			root.name = source.name + "(Clone)";
			root.transform.localPosition = position ?? source.transform.position;
			root.transform.localRotation = rotation ?? source.transform.rotation;
			PlayerLoop.Sync(root);
			return map[original];
		}

		private static GameObject CopyObjects(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.SetActive(source.activeSelf);
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component added = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(added);
				map[c] = added;
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject childCopy = CopyObjects(child.gameObject, map);
				childCopy.transform.Attach(copy.transform);
			}
			return copy;
		}

		/// <summary>
		/// Copies the fields declared from type up to (not including) the engine's base classes. The game's
		/// types copy their serialized fields. Stand-in types (this assembly: the engine's and the vendors'
		/// components, whose real versions serialize their state) copy all fields except delegates.
		/// </summary>
		private static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool standIn = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (standIn ? typeof(Delegate).IsAssignableFrom(f.FieldType) : !IsSerialized(f)) continue;
					object value = f.GetValue(from);
					bool container = value is Array || (value is IList && value.GetType().IsGenericType);
					f.SetValue(to, standIn && !container ? Remap(value, map) : CopyValue(value, map));
				}
			}
		}

		private static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsNotSerialized) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			return IsSerializable(f.FieldType);
		}

		private static bool IsSerializable(Type type)
		{
			if (type.IsArray) return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(type.GetGenericArguments()[0]);
			if (type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
			return type.IsClass && !type.IsAbstract && !type.IsGenericType && type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type);
		}

		private static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object obj = value as Object;
			Object mapped;
			if (obj != null && map.TryGetValue(obj, out mapped)) return mapped;
			return value;
		}

		private static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null || value is string || value.GetType().IsValueType) return value;
			if (value is Object) return Remap(value, map);
			Type type = value.GetType();
			if (type.IsArray)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					copy.SetValue(CopyValue(source.GetValue(i), map), i);
				}
				return copy;
			}
			if (value is IList)
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					list.Add(CopyValue(item, map));
				}
				return list;
			}
			object instance = Activator.CreateInstance(type, true);
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (IsSerialized(f)) f.SetValue(instance, CopyValue(f.GetValue(value), map));
				}
			}
			return instance;
		}
	}
}
