// Stand-in for the Unity engine (UnityEngine): plain, no rendering.
using System;

namespace UnityEngine
{
	public class UnityException : Exception
	{
		public UnityException(string message) : base(message)
		{
		}
	}
}
