// Stand-in for the Unity engine (UnityEngine): plain, no rendering.
using System;

namespace UnityEngine
{
	/// <summary>Marks a private field as serialized (Instantiate copies it).</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
