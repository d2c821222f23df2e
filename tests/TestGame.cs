// Drives the game as the example does: the same scenes, the same commands.
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
	// A fresh start at _LoadingScreen, with the game's statics back as a new player would find them.
	public static void Boot()
	{
		typeof(LevelSelect).GetField("currentTab", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, LevelSelect.Tab.singleRace);
		LevelSelect.selection = 0;
		LevelSelect.cupSelection = 0;
		LevelLoadingScreen.level = null;
		LevelLoadingScreen.tournament = null;
		LevelLoadingScreen.score = 0;
		Levels.standings.Clear();
		CarSelection.Clear();
		Host.streamSeconds = 0.5f;
		Game.Boot();
	}

	public static string Run(params string[] commands)
	{
		return string.Concat(commands.Select(Game.Run));
	}

	public static string Screen()
	{
		return Game.Run("screen");
	}

	// From the start to the track selection screen.
	public static void ToTrackSelection()
	{
		Boot();
		Run("frames 100", "click STARTBUTTON", "frames 60");
	}

	// From the start through the menus into a race on the chosen track, until it is in progress.
	public static void ToRace(int track = 0, int car = 0)
	{
		ToTrackSelection();
		for (int i = 0; i < track; i++)
			Run("click BUTTON_RIGHT", "frames 20");
		Run("click PLAY", "frames 60");
		if (car > 0)
			Run("click CAR_MENU " + car + " 0", "frames 5");
		Run("click PLAY", "frames 120");
		for (int i = 0; i < 1000 && !RacePhase.inProgress; i++)
			Host.Frame();
		Assert.True(RacePhase.inProgress);
	}

	public static GameObject Player()
	{
		return GameObject.FindWithTag("Player");
	}

	public static T Find<T>() where T : Component
	{
		return Host.Live<T>().First();
	}

	public static bool Logged(string text)
	{
		return Host.log.Any(l => l.Contains(text));
	}
}
