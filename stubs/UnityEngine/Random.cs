// Stand-in for the Unity engine (UnityEngine): plain, no rendering.
namespace UnityEngine
{
	public static class Random
	{
		private static readonly System.Random random = new System.Random();

		/// <summary>max inclusive.</summary>
		public static float Range(float min, float max)
		{
			lock (random) return min + (float)random.NextDouble() * (max - min);
		}

		/// <summary>max exclusive (min when max &lt;= min).</summary>
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			lock (random) return random.Next(min, max);
		}
	}
}
