// Stand-in for Unity 3's Random: static helpers over one seeded System.Random.
namespace UnityEngine
{
	public static class Random
	{
		/// <summary>
		/// Seeded with 0 at start, so each run draws the same sequence, unlike Unity, which starts
		/// from a different seed each run.
		/// </summary>
		static System.Random rng = new System.Random(0);
		static int currentSeed;

		public static int seed
		{
			get { return currentSeed; }
			set { Reseed(value); }
		}

		internal static void Reseed(int s)
		{
			currentSeed = s;
			rng = new System.Random(s);
		}

		// 0..1, both ends included.
		public static float value { get { return (float)(rng.Next() / (double)(int.MaxValue - 1)); } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				while (v.sqrMagnitude > 1f);
				return v;
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				Vector2 v;
				do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
				while (v.sqrMagnitude > 1f);
				return v;
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				Vector3 v;
				do v = insideUnitSphere;
				while (v.sqrMagnitude < 1e-6f);
				return v.normalized;
			}
		}
	}
}
