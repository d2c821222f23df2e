// Stand-in for Unity 3's Application (web player): scenes by name, level streaming, calls to the page.
namespace UnityEngine
{
	public class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; }
		public static bool isWebPlayer { get { return true; } }

		// True from a LoadLevel call until the load is done at the start of the next frame.
		public static bool isLoadingLevel { get { return Host.loads.Count > 0; } }

		public static void LoadLevel(string name)
		{
			Host.loads.Add(new Host.Load(name, false));
		}

		public static void LoadLevelAdditive(string name)
		{
			Host.loads.Add(new Host.Load(name, true));
		}

		public static bool CanStreamedLevelBeLoaded(string levelName)
		{
			return GetStreamProgressForLevel(levelName) >= 1f;
		}

		// A registered scene streams in over Host.streamSeconds of real time since Host.Start.
		public static float GetStreamProgressForLevel(string levelName)
		{
			if (Host.SceneIndex(levelName) < 0)
				return 0f;
			if (Host.streamSeconds <= 0f)
				return 1f;
			return Mathf.Clamp01((float)((Time.real + 1e-6) / Host.streamSeconds));
		}

		public static void ExternalCall(string functionName, params object[] args)
		{
			if (Host.page != null)
				Host.page(functionName, args);
		}
	}
}
