// The score, the cup, the podium, the unlock and the highscore table, from the start.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ResultsTests
{
	/// <summary>
	/// Each command's output is concatenated by TestGame.Run; the helpers below call it only for
	/// its side effects.
	/// </summary>
	static string Run(params string[] commands) { return TestGame.Run(commands); }

	/// <summary>
	/// Leaves the game loading the cup's first race: the tournament tab is chosen, then PLAY is
	/// clicked twice with frames between. Callers follow with WaitForRace before touching the race.
	/// </summary>
	static void ToCup()
	{
		TestGame.ToTrackSelection();
		Run("click TOURNAMENT", "frames 20", "click PLAY", "frames 60", "click PLAY", "frames 120");
	}

	static void WaitForRace()
	{
		// Waits for both a running race and a Player-tagged kart, since Finish reads the kart's
		// components straight away; the 2000-frame cap turns a hang into the failing assert below.
		for (int i = 0; i < 2000 && !(RacePhase.inProgress && TestGame.Player() != null); i++)
			Host.Frame();
		Assert.True(RacePhase.inProgress);
	}

	// One lap, the player's kart driven by the AI (the rivals stopped if asked), to the results.
	static RaceData Finish(bool stopRivals = false)
	{
		// A single lap keeps the whole race inside Finish's 6000-frame cap.
		TestGame.Find<RacePhase>().laps = 1;
		TestGame.Player().GetComponent<VehicleSetup>().controlType = CarControlType.AI;
		// With every Racer's AIDriver disabled, the rivals stand still and the player's kart wins
		// the race.
		if (stopRivals)
			foreach (GameObject racer in GameObject.FindGameObjectsWithTag("Racer"))
				racer.GetComponent<AIDriver>().enabled = false;
		for (int i = 0; i < 6000 && !RacePhase.finished; i++)
			Host.Frame();
		Assert.True(RacePhase.finished);
		// The extra frames let the results screen draw before callers read it.
		Run("frames 5");
		return TestGame.Find<RacePhase>().results.First(r => r.vehicle.tag == "Player");
	}

	// The score LevelInformation's limits give (the scene's track: 240 s, 1000 points).
	static uint Score(RaceData player)
	{
		// Example: lastPass 60 gives 60/240 = 0.25, so 1 - 0.25 = 0.75 and 750 points; any
		// lastPass of 240 or more clamps to 0 points.
		return (uint)Mathf.RoundToInt(Mathf.Lerp(0f, 1000f, 1f - Mathf.Clamp01(player.lastPass / 240f)));
	}

	/// <summary>
	/// Plays both races of the cup, going straight from the first race's results into the second,
	/// so callers end on the second race's results.
	/// </summary>
	static void PlayCup()
	{
		ToCup();
		WaitForRace();
		Finish();
		Run("click REPLAY_BUTTON", "frames 60");
		WaitForRace();
		Finish();
	}

	static void NoErrors()
	{
		// Fails on any log line starting with "Error", whatever happened earlier in the test.
		Assert.DoesNotContain(Host.log, l => l.StartsWith("Error"));
	}

	// The labels of the last frame, each drop shadow folded into its text: "1|Ann|2000|2|...".
	static string Labels()
	{
		// A label equal to the one just before it is dropped, so a shadow drawn just before its
		// text counts once; the outer bars let "|Bob0|" match a whole cell and not "|Bob10|".
		List<string> texts = new List<string>();
		foreach (GUI.Draw d in Host.Drawn.Where(d => d.kind == "label" && d.alpha > 0f))
			if (texts.Count == 0 || texts[texts.Count - 1] != d.text)
				texts.Add(d.text);
		return "|" + string.Join("|", texts) + "|";
	}

	static float ThumbY()
	{
		// Last throws if no scroll thumb was drawn in the last frame.
		return Host.Drawn.Last(d => d.texture == "Textures/scroll_thumb").rect.center.y;
	}

	[Fact]
	public void ScoreAtTheFinishComesFromTheRaceTimeAndShowsInTheCup()
	{
		ToCup();
		WaitForRace();
		RaceData me = Finish();
		// A score above zero means the kart finished in under 240 seconds; on the cup's first race
		// the running total equals that one score.
		Assert.True(Score(me) > 0);
		Assert.Equal(Score(me), LevelLoadingScreen.score);
		string screen = TestGame.Screen();
		Assert.Contains("label \"" + HUD.FormatTime(me.lastPass) + "\"", screen);
		Assert.Contains("[Textures/score_title]", screen);
		Assert.Contains("label \"" + Score(me) + "\"", screen);
		NoErrors();
	}

	[Fact]
	public void CupPlaysItsTracksInTurnScoresStandingsAndOpensTheCeremony()
	{
		ToCup();
		WaitForRace();
		Assert.Equal("BikiniBottom", Application.loadedLevelName);
		uint first = Score(Finish());
		Assert.Contains("button \"Next race\"", TestGame.Screen());
		Run("click MENU_BUTTON", "frames 5");
		string standings = TestGame.Screen();
		Assert.Contains("label \"Points\"", standings);
		// After one race the four racers hold 10, 6, 3 and 1 points by place.
		Assert.Equal(new[] { 10, 6, 3, 1 }, Levels.standings.standings.Select(s => s.score));
		foreach (Levels.TournamentStandings.Standing s in Levels.standings.standings)
			Assert.Contains("label \"" + s.name + "\"\n  label \"" + s.score + "\"", standings);

		Run("click CENTER_BUTTON", "frames 60");
		Assert.Contains("[Textures/loading_1]", TestGame.Screen());
		WaitForRace();
		Assert.Equal("Central Park Zoo", Application.loadedLevelName);
		uint second = Score(Finish());
		// The cup's score accumulates: the second race's score is added to the first.
		Assert.Equal(first + second, LevelLoadingScreen.score);
		// After two races the points total is 2 × (10 + 6 + 3 + 1) = 40.
		Assert.Equal(40, Levels.standings.standings.Sum(s => s.score));
		Assert.Contains("button \"Award ceremony\"", TestGame.Screen());
		Run("click REPLAY_BUTTON", "frames 60");
		Assert.Equal("_TournamentResult", Application.loadedLevelName);
		NoErrors();
	}

	[Fact]
	public void PodiumStandsTheCarsByStandingsDropsThemLastFirstAndShowsThePlayersCup()
	{
		PlayCup();
		Run("click REPLAY_BUTTON");
		// A car counts as held once seen kinematic in the ceremony scene and as released when it
		// stops being kinematic afterwards; each car enters each list once.
		List<CarInterface> held = new List<CarInterface>(), released = new List<CarInterface>();
		bool clipsChecked = false;
		for (int i = 0; i < 400; i++)
		{
			Host.Frame();
			// Frames before the ceremony scene loads are skipped, so cars from the race never
			// count.
			if (Application.loadedLevelName != "_TournamentResult")
				continue;
			foreach (CarInterface car in Host.Live<CarInterface>())
			{
				if (car.rigidbody.isKinematic && !held.Contains(car))
					held.Add(car);
				if (car.rigidbody.isKinematic || !held.Contains(car) || released.Contains(car))
					continue;
				released.Add(car);
				if (clipsChecked)
					continue;
				// The driver animations are checked once, at the first release: the standings
				// leader plays "win" and every other driver plays "lose".
				clipsChecked = true;
				foreach (CarInterface c in Host.Live<CarInterface>())
				{
					Animation driver = c.GetComponent<DriverAnimation>().driver;
					bool winner = Levels.standings.GetRank(c.vehicleID) == 0;
					Assert.Equal(winner, driver.IsPlaying("win"));
					Assert.Equal(!winner, driver.IsPlaying("lose"));
				}
			}
		}
		// Exactly three cars drop, last place first: ranks 2, 1, 0.
		Assert.Equal(new[] { 2, 1, 0 }, released.Select(c => Levels.standings.GetRank(c.vehicleID)));
		float[] xs = { 0, -4, 4 };
		for (int rank = 0; rank < 3; rank++)
		{
			// released[2 - rank] maps a rank back to its drop order. The winner lands at x 0 and
			// 1.5–2 high; second and third land at -4 and 4, each 0.5 lower.
			Vector3 at = released[2 - rank].transform.position;
			Assert.Equal(xs[rank], at.x, 1);
			Assert.InRange(at.y, 1.5f - 0.5f * rank, 2f - 0.5f * rank);
		}
		// Standings are leader-first, so the player's index is their rank; a cup icon shows only
		// for that rank, and none shows if it is 3 or lower.
		int mine = Levels.standings.standings.FindIndex(s => s.player);
		string screen = TestGame.Screen();
		for (int rank = 0; rank < 3; rank++)
			Assert.Equal(rank == mine, screen.Contains("icon Cup " + rank + " "));
		Run("click PLAY", "frames 100");
		Assert.Equal("_TrackSelectionScreen", Application.loadedLevelName);
		NoErrors();
	}

	[Fact]
	public void WinningBothTracksRecordsThemPopsTheUnlockAndFreesTheLockedCar()
	{
		TestGame.ToRace(0);
		// The first win records the track but opens no popup, since the second track is still
		// unfinished.
		Finish(true);
		Assert.True(Scores.IsLevelFinished("BikiniBottom"));
		Assert.Empty(Host.Live<Popup>());
		// BUTTON_RIGHT moves the selection to the second track before the race starts.
		Run("click CENTER_BUTTON", "frames 60", "click BUTTON_RIGHT", "frames 20", "click PLAY", "frames 60", "click PLAY", "frames 120");
		WaitForRace();
		Assert.Equal("Central Park Zoo", Application.loadedLevelName);
		Finish(true);
		Assert.True(Scores.AreLevelsFinished(new List<string> { "BikiniBottom", "Central Park Zoo" }));
		Run("frames 30");
		// Once both tracks are won, the unlock popup appears within 30 frames.
		Assert.Contains("label \"New kart unlocked!\"", TestGame.Screen());
		Run("click CENTER_BUTTON", "frames 60", "click PLAY", "frames 60");
		string cars = TestGame.Screen();
		Assert.Contains("[Textures/icon_Purple]", cars);
		Assert.DoesNotContain("[Textures/locked]", cars);
		// With the lock gone, car 4 can now be selected and its name and the Next button are
		// shown.
		Run("click CAR_MENU 4 0", "frames 5");
		Assert.Contains("label \"Violet\\nNight Glider\"", TestGame.Screen());
		Assert.Contains("button \"Next\"\n", TestGame.Screen());
		NoErrors();
	}

	[Fact]
	public void SubmittedScoreIsKeptByThePageAndListedBestFirstInAScrollingTable()
	{
		PlayCup();
		// The player lets go after the finish and reads the results.
		TestGame.Player().GetComponent<VehicleSetup>().controlType = CarControlType.Player;
		Run("frames 200");
		// The cup's total, shown beside the button, is what goes to the page.
		uint mine = LevelLoadingScreen.score;
		// The cup total is larger than the last race's score because it also holds the first
		// race's score.
		Assert.True(mine > Score(TestGame.Find<RacePhase>().results.First(r => r.vehicle.tag == "Player")));
		// Other players' scores on the page, a good one under a name with & and =, and many poor ones.
		Application.ExternalCall("Unity3dProxy.doSubmitHighScore", "null", 2000, "Ann & Bo=1");
		// Eleven poor scores (Bob0–Bob10, 10 to 20 points) bring the table to 13 rows, more than
		// fit at once, with Bob0 last at rank 13.
		for (int i = 0; i < 11; i++)
			Application.ExternalCall("Unity3dProxy.doSubmitHighScore", "null", 10 + i, "Bob" + i);
		Run("click SCORE_BUTTON", "frames 5");
		string results = TestGame.Screen();
		Assert.Contains("label \"Score submitted!\"", results);
		Assert.DoesNotContain("button \"Submit score\"", results);

		Run("click HIGHSCORES_BUTTON", "frames 10");
		// Visible rows start at the top; the player's entry is listed under the name null.
		Assert.Contains("|Rank|Name|Score|1|Ann & Bo=1|2000|2|null|" + mine + "|3|Bob10|20|", Labels());
		Assert.DoesNotContain("|Bob0|", Labels());

		float top = ThumbY();
		// The thumb's y grows as it moves down. A click on the bar jumps further and brings rank
		// 13 into view, pushing rank 1 out.
		Run("click DOWN_BUTTON");
		float down = ThumbY();
		Assert.True(down > top);
		Run("click SCROLLBAR");
		Assert.True(ThumbY() > down);
		Assert.Contains("|13|Bob0|10|", Labels());
		Assert.DoesNotContain("|Ann & Bo=1|", Labels());
		float dragged = ThumbY();
		Run("click UP_BUTTON");
		Assert.True(ThumbY() < dragged);

		Run("click BACK_BTN", "frames 10");
		// Back removes every Highscores object.
		Assert.Empty(GameObject.FindGameObjectsWithTag("Highscores"));
		// Back hands the screen and the cameras back to the race.
		Assert.Contains("label \"Score submitted!\"", TestGame.Screen());
		Assert.NotNull(Camera.main);
		NoErrors();
	}

	[Fact]
	public void ScoreIsNothingPastTheMaxTimeAndIsAddedAgainEachTimeResultsShow()
	{
		TestGame.ToRace();
		HUDGUI gui = TestGame.Find<HUDGUI>();
		RaceData me = TestGame.Find<RacePhase>().results.First(r => r.vehicle.tag == "Player");
		// At 300 s the clamp leaves 0 points.
		me.lastPass = 300f;
		gui.showResults = true;
		Assert.Equal(0u, LevelLoadingScreen.score);
		// Setting showResults to true while it is already true adds nothing, so the total stays 0.
		me.lastPass = 60f;
		gui.showResults = true;
		Assert.Equal(0u, LevelLoadingScreen.score);
		gui.showResults = false;
		gui.showResults = true;
		// Only a false-to-true change adds a score: 60 s gives 0.75 × 1000 = 750.
		Assert.Equal(750u, LevelLoadingScreen.score);
	}

	[Fact]
	public void OnlyThePlayersWinRecordsATrackAndTheUnlockPopsOnce()
	{
		TestGame.ToRace();
		Scores scores = TestGame.Find<Scores>();
		List<RaceData> results = TestGame.Find<RacePhase>().results;
		RaceData me = results.First(r => r.vehicle.tag == "Player");
		// In this list the player comes last; a result list that does not put the player first
		// records nothing.
		List<RaceData> beaten = new List<RaceData>(results.Where(r => r != me)) { me };
		scores.SendMessage("DoUnlocking", beaten);
		Assert.False(Scores.IsLevelFinished("BikiniBottom"));

		// Setting the other track's entry first lets this win complete the pair, which opens the
		// popup.
		EncryptedPrefs.Set("_lf_Central Park Zoo", "f");
		List<RaceData> won = new List<RaceData> { me };
		scores.SendMessage("DoUnlocking", won);
		Assert.True(Scores.IsLevelFinished("BikiniBottom"));
		Assert.Single(Host.Live<Popup>());
		// A repeated win opens no second popup.
		scores.SendMessage("DoUnlocking", won);
		Run("frames 2");
		Assert.Single(Host.Live<Popup>());
	}

	[Fact]
	public void StandingsAddUpPerRacerLeaderFirstAndUnknownRanksAreNone()
	{
		Levels.TournamentStandings s = new Levels.TournamentStandings();
		s.Score(VehicleIdentity.Red, 6, null, "Ruby", true);
		s.Score(VehicleIdentity.Blue, 10, null, "Skye", false);
		// Scores for the same identity add up: Red's two 6s make one entry of 12, ahead of Blue's
		// 10.
		s.Score(VehicleIdentity.Red, 6, null, "Ruby", true);
		Assert.Equal(2, s.standings.Count);
		Assert.Equal(12, s.GetByRank(0).score);
		Assert.Equal(1, s.GetRank(VehicleIdentity.Blue));
		Assert.Equal(-1, s.GetRank(VehicleIdentity.Green));
		// Ranks outside the list return null at both ends.
		Assert.Null(s.GetByRank(2));
		Assert.Null(s.GetByRank(-1));
	}

	[Fact]
	public void PageAnswersFillTheTableInRankOrderAndAShortOneKeepsWhatWasRead()
	{
		TestGame.Boot();
		Application.LoadLevelAdditive("_Highscores");
		Run("frames 2");
		Highscores hs = GameObject.FindWithTag("Highscores").GetComponent<Highscores>();
		Assert.Empty(hs.results);
		GameObject proxy = GameObject.Find("Unity3dProxy");
		proxy.SendMessage("onLoadHighScores", "status=ok&count=2&pn0=Ann&ps0=30&pn1=Bob&ps1=20");
		// Each reply lists pnN/psN pairs, and rows are ranked by their order in it.
		Assert.Equal(new[] { "1 Ann 30", "2 Bob 20" }, hs.results.Select(r => r.screenRank + " " + r.screenName + " " + r.screenScore));
		// This reply claims three rows but gives one: the table keeps Cy, drops the old rows and
		// logs a parse error.
		proxy.SendMessage("onSubmitHighScore", "status=ok&count=3&pn0=Cy&ps0=9");
		Assert.Equal("Cy", hs.results.Single().name);
		Assert.True(TestGame.Logged("Error while parsing highscore table"));
	}
}
