// Stand-in for the Unity engine (UnityEngine): plain, no rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A named object in the hierarchy that holds components. Every GameObject has a Transform.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool dontDestroyOnLoad;
		private bool active = true;
		private Transform ownTransform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			ownTransform = new Transform();
			ownTransform.gameObject = this;
			components.Add(ownTransform);
			PlayerLoop.Register(this);
		}

		public Transform transform
		{
			get { return ownTransform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get { return active && (ownTransform.parent == null || ownTransform.parent.gameObject.activeInHierarchy); }
		}

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		/// <summary>Sends Awake/OnEnable or OnDisable to the behaviours whose state changes.</summary>
		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			PlayerLoop.Sync(this);
		}

		/// <summary>Adds the component; on an active object Awake and OnEnable run at once.</summary>
		public T AddComponent<T>() where T : Component
		{
			T component = (T)Activator.CreateInstance(typeof(T), true);
			Attach(component);
			PlayerLoop.SyncComponent(component);
			return component;
		}

		internal void Attach(Component component)
		{
			component.gameObject = this;
			components.Add(component);
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
			{
				if (c is T && !c.destroyed) return (T)c;
			}
			return null;
		}

		/// <summary>The first T on this object or its children (depth first), on active objects only.</summary>
		public T GetComponentInChildren<T>() where T : Component
		{
			if (!activeInHierarchy) return null;
			T found = GetComponent<T>();
			if (found != null) return found;
			foreach (Transform child in ownTransform.children)
			{
				found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return null;
		}

		/// <summary>
		/// Finds an active object by "/Root/Child" path (absolute), or "A/B" starting at any object named A.
		/// A trailing "/" is ignored. Null when nothing matches.
		/// </summary>
		public static GameObject Find(string name)
		{
			string path = name.TrimEnd('/');
			bool absolute = path.StartsWith("/");
			string[] parts = path.TrimStart('/').Split('/');
			foreach (GameObject go in PlayerLoop.Objects())
			{
				if (absolute && go.transform.parent != null) continue;
				GameObject found = FindPath(go, parts, 0);
				if (found != null) return found;
			}
			return null;
		}

		private static GameObject FindPath(GameObject go, string[] parts, int index)
		{
			if (go.name != parts[index]) return null;
			if (index == parts.Length - 1) return go.activeInHierarchy ? go : null;
			foreach (Transform child in go.transform.children)
			{
				GameObject found = FindPath(child.gameObject, parts, index + 1);
				if (found != null) return found;
			}
			return null;
		}
	}
}
