// Stand-in for the Unity engine (UnityEngine): plain, no rendering.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Position, rotation and scale in the hierarchy. Setting parent keeps the world position,
	/// rotation and (roughly) scale, like Unity.
	/// </summary>
	public sealed class Transform : Component
	{
		private Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

		internal Transform()
		{
		}

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if (parentTransform == value) return;
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				Vector3 worldScale = LossyScale();
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = value == null ? new Vector3(1, 1, 1) : value.LossyScale();
				localScale = new Vector3(worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
				PlayerLoop.Sync(gameObject);
			}
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.ToWorld(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.FromWorld(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		/// <summary>
		/// An index outside 0..childCount-1 throws the list's ArgumentOutOfRangeException in this
		/// stub, while Unity throws a UnityException.
		/// </summary>
		public Transform GetChild(int index)
		{
			return children[index];
		}

		/// <summary>Finds a descendant by relative path "A/B" (inactive ones too); null when missing.</summary>
		public Transform FindChild(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null) return null;
				current = next;
			}
			return current;
		}

		/// <summary>Links into the hierarchy without keeping the world pose or sending messages (Instantiate).</summary>
		internal void Attach(Transform value)
		{
			parentTransform = value;
			value.children.Add(this);
		}

		internal Transform Root()
		{
			return parentTransform == null ? this : parentTransform.Root();
		}

		private Vector3 ToWorld(Vector3 p)
		{
			Vector3 q = localPosition + localRotation * new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
			return parentTransform == null ? q : parentTransform.ToWorld(q);
		}

		internal Vector3 FromWorld(Vector3 p)
		{
			Vector3 q = parentTransform == null ? p : parentTransform.FromWorld(p);
			q = Quaternion.Inverse(localRotation) * (q - localPosition);
			return new Vector3(q.x / localScale.x, q.y / localScale.y, q.z / localScale.z);
		}

		private Vector3 LossyScale()
		{
			if (parentTransform == null) return localScale;
			Vector3 p = parentTransform.LossyScale();
			return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
		}
	}
}
