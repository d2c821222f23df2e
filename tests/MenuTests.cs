// The menu screens (loading, track selection, car selection, level loading), from the start.
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	// The widths of the textures of that name drawn in the last frame, in drawing order.
	static float[] Widths(string texture)
	{
		// Matches the texture name exactly and keeps drawing order. A missing texture gives an
		// empty array, so the callers' Single() throws both when the bar is absent and when it is
		// drawn twice.
		return Host.Drawn.Where(d => d.texture == texture).Select(d => d.rect.width).ToArray();
	}

	static void NoErrors()
	{
		// Passes only if no line of Host.log starts with "Error", so a call at the end of a test
		// covers everything logged up to then.
		Assert.DoesNotContain(Host.log, l => l.StartsWith("Error"));
	}

	// TestGame.ToTrackSelection clicks Start after 60 frames, before the button shows (streaming
	// 0.5 s, then the loading screen's 1 s of fake progress).
	static void ToTrackSelection()
	{
		// The first test finds Start absent after 15 frames and present after 95, so 100 frames
		// reach it. Track selection shows 40 frames after the click, so 60 leave a margin.
		TestGame.Boot();
		TestGame.Run("frames 100", "click STARTBUTTON", "frames 60");
	}

	// From the start to the car selection screen with the first track.
	static void ToCarSelection()
	{
		ToTrackSelection();
		// Nothing is chosen before PLAY, so this plays the first track, BikiniBottom, as a single
		// race.
		TestGame.Run("click PLAY", "frames 60");
	}

	static void FinishLevels(params string[] levels)
	{
		// Stores a flag under a key built from the level name. The lock test shows that the car
		// screen picks it up when it is next shown, without a reboot.
		foreach (string level in levels)
			EncryptedPrefs.Set("_lf_" + level, "f");
	}

	[Fact]
	public void LoadingScreenFillsTheBarThenBeginGameFadesOutAndLoadsTrackSelection()
	{
		TestGame.Boot();
		TestGame.Run("frames 5");
		// The two samples are 10 frames apart: the bar must have started, grown and stayed under
		// 300 while Start is not yet offered.
		float early = Widths("Textures/bar").Single();
		TestGame.Run("frames 10");
		float later = Widths("Textures/bar").Single();
		Assert.True(early > 0 && later > early && later < 300, early + " then " + later);
		Assert.DoesNotContain("button \"Start\"", TestGame.Screen());

		TestGame.Run("frames 80");
		string screen = TestGame.Screen();
		Assert.Contains("button \"Start\"", screen);
		Assert.DoesNotContain("[Textures/loading_bar]", screen);

		// Ten frames after the click the scene is unchanged and a black overlay is drawn with an
		// alpha, so the fade runs before the load.
		TestGame.Run("click STARTBUTTON", "frames 10");
		screen = TestGame.Screen();
		Assert.Contains("scene: _LoadingScreen", screen);
		Assert.Contains("[Textures/black] alpha", screen);
		TestGame.Run("frames 30");
		Assert.Contains("scene: _TrackSelectionScreen", TestGame.Screen());
		NoErrors();
	}

	[Fact]
	public void TrackSelectionStepsAndWrapsThroughTracksShowsTheCupAndNextStoresTheTrack()
	{
		TestGame.Boot();
		TestGame.Run("frames 100");
		// Standings and score are seeded before Start, so the test can see that reaching track
		// selection empties the standings and sets the unsigned score back to 0.
		Levels.standings.Score(VehicleIdentity.Red, 10, null, "Ruby", true);
		LevelLoadingScreen.score = 500;
		TestGame.Run("click STARTBUTTON", "frames 60");
		Assert.Empty(Levels.standings.standings);
		Assert.Equal(0u, LevelLoadingScreen.score);

		string screen = TestGame.Screen();
		// With two tracks, right from track 1 wraps to track 0 and left from track 0 wraps to
		// track 1. DOT_AREA n jumps straight to track n.
		Assert.Contains("label \"BikiniBottom\"", screen);
		Assert.Contains("[Textures/thumb_0]", screen);
		TestGame.Run("click BUTTON_RIGHT", "frames 20");
		Assert.Contains("label \"Central Park Zoo\"", TestGame.Screen());
		Assert.Contains("[Textures/thumb_1]", TestGame.Screen());
		TestGame.Run("click BUTTON_RIGHT", "frames 20");
		Assert.Contains("label \"BikiniBottom\"", TestGame.Screen());
		TestGame.Run("click BUTTON_LEFT", "frames 20");
		Assert.Contains("label \"Central Park Zoo\"", TestGame.Screen());
		TestGame.Run("click DOT_AREA 0", "frames 20");
		Assert.Contains("label \"BikiniBottom\"", TestGame.Screen());
		TestGame.Run("click DOT_AREA 1", "frames 20");

		// The cup lists its tracks in order under its name, one row_bg per row. Switching back to
		// a single race keeps Central Park Zoo selected.
		TestGame.Run("click TOURNAMENT", "frames 5");
		screen = TestGame.Screen();
		Assert.Contains("label \"Grand Cup\"\n  texture [Textures/row_bg]\n  label \"BikiniBottom\"\n  texture [Textures/row_bg]\n  label \"Central Park Zoo\"", screen);
		Assert.Contains("[Textures/cup]", screen);
		TestGame.Run("click SINGLE_RACE", "frames 5");
		Assert.Contains("label \"Central Park Zoo\"", TestGame.Screen());

		TestGame.Run("click PLAY", "frames 60");
		Assert.Contains("scene: _CarSelectionScreen", TestGame.Screen());
		Assert.Equal("Central Park Zoo", LevelLoadingScreen.level.levelName);
		Assert.Null(LevelLoadingScreen.tournament);
		NoErrors();
	}

	[Fact]
	public void CarSelectionShowsTheCarsLocksOneRemembersTheChoiceAndNextStartsItsRace()
	{
		ToCarSelection();
		string screen = TestGame.Screen();
		// The icons are gathered in drawing order: the four open cars, then the fifth slot drawn
		// as locked.
		string[] icons = Host.Drawn.Where(d => d.texture != null && (d.texture.StartsWith("Textures/icon_") || d.texture == "Textures/locked")).Select(d => d.texture).ToArray();
		Assert.Equal(new[] { "Textures/icon_Red", "Textures/icon_Blue", "Textures/icon_Green", "Textures/icon_Yellow", "Textures/locked" }, icons);
		Assert.Contains("label \"Ruby\\nFire Kart\"", screen);

		// The locked slot names both unfinished tracks and disables Next, so PLAY leaves the car
		// screen in place.
		TestGame.Run("click CAR_MENU 4 0", "frames 5");
		screen = TestGame.Screen();
		Assert.Contains("label \"Finish first in BikiniBottom\\nand Central Park Zoo\\n to unlock Night Glider!\"", screen);
		Assert.Contains("button \"Next\" (disabled)", screen);
		TestGame.Run("click PLAY", "frames 60");
		Assert.Contains("scene: _CarSelectionScreen", TestGame.Screen());

		// Each stat bar's width is divided by its background's width and rounded to hundredths.
		// For example, a 63-wide bar over a 140-wide background gives 0.45.
		TestGame.Run("click CAR_MENU 1 0", "frames 5");
		Assert.Contains("label \"Skye\\nWave Rider\"", TestGame.Screen());
		float[] bg = Widths("Textures/bar_bg"), fg = Widths("Textures/bar");
		Assert.Equal(new[] { 0.5f, 0.7f, 0.45f }, fg.Select((w, i) => Mathf.Round(w / bg[i] * 100) / 100));

		// Going back to track selection and forward again still shows Skye, so the choice survives
		// the scene change.
		TestGame.Run("click BACK", "frames 60");
		Assert.Contains("scene: _TrackSelectionScreen", TestGame.Screen());
		TestGame.Run("click PLAY", "frames 60");
		Assert.Contains("label \"Skye\\nWave Rider\"", TestGame.Screen());

		TestGame.Run("click PLAY", "frames 30");
		Assert.Contains("scene: _LevelLoadingScreen", TestGame.Screen());
		Assert.Equal(GameSettings.gravity, Physics.gravity);
		TestGame.Run("frames 100");
		// The second word of each "cars" line carries the colour. The player's Blue kart leads,
		// the locked Purple car never races, and four distinct words mean no kart appears twice.
		string[] cars = TestGame.Run("cars").Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
		Assert.Equal(4, cars.Length);
		Assert.StartsWith("Kart Blue(Clone) Player", cars[0]);
		Assert.DoesNotContain(cars, c => c.Contains("Purple"));
		Assert.Equal(4, cars.Select(c => c.Split(' ')[1]).Distinct().Count());
		NoErrors();
	}

	[Fact]
	public void LevelLoadingCyclesTheLevelTipsThenTheGeneralOnesAndLoadsTheLevel()
	{
		ToCarSelection();
		// A 25-second stream keeps the level from loading while the tips are sampled.
		Host.streamSeconds = 25f;
		TestGame.Run("click PLAY", "frames 60");
		string screen = TestGame.Screen();
		Assert.Contains("scene: _LevelLoadingScreen", screen);
		Assert.Contains("[Textures/loading_0]", screen);
		string[] shown = new string[4];
		float[] bar = new float[4];
		// Each pass reads the last TIP label drawn and the bar width; three waits of 250 frames
		// give four samples.
		for (int i = 0; i < 4; i++)
		{
			shown[i] = Host.Drawn.Last(d => d.kind == "label" && d.text != null && d.text.StartsWith("TIP: ")).text;
			bar[i] = Widths("Textures/bar").Single();
			if (i < 3)
				TestGame.Run("frames 250");
		}
		Assert.Equal("TIP: Take the ramp at full speed for a long jump.", shown[0]);
		// The general tips may come in any order, so they are compared sorted.
		Assert.Equal(new[] { "TIP: Drive through an item box, then press Ctrl to use what you got.", "TIP: Press Space to jump over bumps and obstacles.", "TIP: Stuck or facing the wrong way? Press R to get back on the track." }, shown.Skip(1).OrderBy(s => s).ToArray());
		// The bar only has to grow from the first sample to the second and from the third to the
		// fourth.
		Assert.True(bar[0] > 0 && bar[1] > bar[0] && bar[3] > bar[2] && bar[3] < 300, string.Join(" ", bar));
		// After the last general tip the cycle starts over with the level's.
		Assert.Equal(shown[0], TestGame.Find<Tips>().tip);
		TestGame.Run("frames 300");
		Assert.Contains("scene: BikiniBottom", TestGame.Screen());
		NoErrors();
	}

	// A cup: Next resets its progress, each visit of the level loading screen plays its next track.
	[Fact]
	public void CupVisitsItsTracksInTurnAndChoosingItAgainStartsOver()
	{
		ToTrackSelection();
		// TOURNAMENT selects the cup, then Next is clicked on the track screen and again on the
		// car screen. The first visit plays track 0 with its loading image.
		TestGame.Run("click TOURNAMENT", "frames 5", "click PLAY", "frames 60", "click PLAY", "frames 40");
		Assert.Equal("CUP_ALL", LevelLoadingScreen.tournament.cupNameID);
		Assert.Equal(0, LevelLoadingScreen.tournamentProgress);
		Assert.Contains("[Textures/loading_0]", TestGame.Screen());
		TestGame.Run("frames 80");
		Assert.Contains("scene: BikiniBottom", TestGame.Screen());
		Assert.False(LevelLoadingScreen.tournamentFinished);

		// Reloading the loading screen counts as the next visit: progress moves to 1, the second
		// track loads, and, as the last of two, it finishes the cup.
		Application.LoadLevel("_LevelLoadingScreen");
		TestGame.Run("frames 40");
		Assert.Contains("[Textures/loading_1]", TestGame.Screen());
		TestGame.Run("frames 80");
		Assert.Contains("scene: Central Park Zoo", TestGame.Screen());
		Assert.True(LevelLoadingScreen.tournamentFinished);

		Application.LoadLevel("_TrackSelectionScreen");
		// Next with the cup still chosen puts progress back to -1 and clears the level.
		TestGame.Run("frames 60", "click PLAY", "frames 60");
		Assert.Equal(-1, LevelLoadingScreen.tournamentProgress);
		Assert.Null(LevelLoadingScreen.level);
		NoErrors();
	}

	// The lock follows the finished levels: the hint names only the missing ones; unlocked, the
	// car races, with at most three opponents among the other five.
	[Fact]
	public void LockedCarNamesOnlyTheMissingLevelsAndOnceUnlockedRacesWithThreeOpponents()
	{
		TestGame.Boot();
		FinishLevels("BikiniBottom");
		TestGame.Run("frames 100", "click STARTBUTTON", "frames 60", "click PLAY", "frames 60", "click CAR_MENU 4 0", "frames 5");
		Assert.Contains("label \"Finish first in Central Park Zoo\\n to unlock Night Glider!\"", TestGame.Screen());

		FinishLevels("Central Park Zoo");
		// After the other track is finished mid-run, leaving the car screen by Back and Next is
		// enough for the lock to be gone.
		TestGame.Run("click CAR_MENU 0 0", "frames 5", "click BACK", "frames 60", "click PLAY", "frames 60", "click CAR_MENU 4 0", "frames 5");
		string screen = TestGame.Screen();
		Assert.Contains("[Textures/icon_Purple]", screen);
		Assert.DoesNotContain("[Textures/locked]", screen);
		Assert.Contains("label \"Violet\\nNight Glider\"", screen);

		// The player drives the Purple kart, and the race still has four karts with no kart twice.
		TestGame.Run("click PLAY", "frames 130");
		string[] cars = TestGame.Run("cars").Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
		Assert.Equal(4, cars.Length);
		Assert.StartsWith("Kart Purple(Clone) Player", cars[0]);
		Assert.Equal(4, cars.Select(c => c.Split(' ')[1]).Distinct().Count());
		NoErrors();
	}
}
