using UnityEngine;

// Pausing stops scaled time (physics, Update timers) and all sound.
public static class Pause
{
	private static bool _paused = false;

	public static bool paused
	{
		get { return _paused; }
		set
		{
			_paused = value;
			Time.timeScale = value ? 0f : 1f;
			AudioListener.pause = value;
		}
	}

	// Unpauses whatever state a previous scene left behind.
	public static void ForceUnpauze()
	{
		paused = false;
	}
}
