// Stand-in for Unity 3's Time: each frame is 0.02 s of real time; game time is scaled by timeScale.
namespace UnityEngine
{
	public class Time
	{
		internal static double now, real;
		internal static float delta = 0.02f;

		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;

		public static float time { get { return (float)now; } }
		public static float deltaTime { get { return delta; } }
		public static float realtimeSinceStartup { get { return (float)real; } }
		public static int frameCount { get; internal set; }

		internal static void Advance()
		{
			frameCount++;
			real += 0.02;
			delta = 0.02f * timeScale;
			now += delta;
		}

		internal static void Reset()
		{
			now = real = 0;
			delta = 0.02f;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}
}
