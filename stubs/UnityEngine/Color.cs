// Stand-in for the Unity engine (UnityEngine): plain, no rendering.
namespace UnityEngine
{
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color red
		{
			get { return new Color(1f, 0f, 0f, 1f); }
		}

		/// <summary>Scales every channel, alpha too.</summary>
		public static Color operator *(Color c, float d)
		{
			return new Color(c.r * d, c.g * d, c.b * d, c.a * d);
		}

		public override string ToString()
		{
			return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}
}
