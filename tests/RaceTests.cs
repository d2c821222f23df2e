/*
 * Races are played through TestGame's scripted commands and checked against the live scene and its
 * static state. Most tests start from TestGame.ToRace and either drive with axes and keys or hand
 * the player's kart to the AI. DriveThrough instead puts a kart straight onto a waypoint, so
 * waypoint counting is tested without driving. The helpers look objects up afresh on every call,
 * and loops that poll RacePhase or RacePosition flags are bounded by Time.time or a frame count.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class RaceTests
{
	static RacePhase Race()
	{
		return TestGame.Find<RacePhase>();
	}

	static Waypoint Wp(int i)
	{
		// GameObject.Find returns null for an unknown name, so an index past the last waypoint
		// fails here with a null reference.
		return GameObject.Find("Waypoint " + i).GetComponent<Waypoint>();
	}

	static IEnumerable<RacePosition> Racers()
	{
		// The player's kart is not among these: the start test counts three beside it, and the
		// rank test appends it to get four.
		return GameObject.FindGameObjectsWithTag("Racer").Select(go => go.GetComponent<RacePosition>());
	}

	// Puts the car, stopped, on a waypoint's trigger (as if it drove there) and runs two frames.
	static void DriveThrough(GameObject car, int i)
	{
		Vector3 at = Wp(i).transform.position;
		// Setting the body and the transform together and clearing the velocity leaves the kart
		// resting inside the trigger, so the two frames register only that crossing.
		car.rigidbody.position = car.transform.position = new Vector3(at.x, 0.3f, at.z);
		car.transform.rotation = Wp(i).transform.rotation;
		car.rigidbody.velocity = Vector3.zero;
		TestGame.Run("frames 2");
	}

	[Fact]
	public void StartSpawnsTheCarsHoldsThemThroughIntroAndCountdownThenRuns()
	{
		TestGame.ToTrackSelection();
		TestGame.Run("click PLAY", "frames 60", "click PLAY");
		// When the player spawns depends on the loading, so frames run one at a time until it
		// exists.
		while (TestGame.Player() == null)
			Host.Frame();
		TestGame.Run("frames 5");
		GameObject player = TestGame.Player();
		Assert.Equal("Kart Red(Clone)", player.name);
		Assert.Equal(new Vector3(-6, 0, -37), new Vector3(Mathf.Round(player.transform.position.x), 0, Mathf.Round(player.transform.position.z)));
		Assert.Equal(3, Racers().Count());
		Assert.All(Racers(), r => Assert.True(r.transform.position.x < -5 && r.transform.position.x > -12));
		Assert.Empty(GameObject.FindGameObjectsWithTag("StartLocation"));

		// The intro blocks pause; the held throttle does nothing until the race runs.
		Assert.True(TestGame.Find<CameraIntroPhase>().blockPause);
		TestGame.Run("key Pause", "axis Vertical 1");
		Assert.False(Pause.paused);
		string seen = "";
		// The screen dump is gathered every frame because the countdown labels last only briefly.
		// The 30-second bound ends the loop if the race never starts.
		while (!RacePhase.inProgress && Time.time < 30)
		{
			Host.Frame();
			seen += TestGame.Screen();
		}
		Assert.True(RacePhase.inProgress);
		Assert.False(TestGame.Find<CameraIntroPhase>().blockPause);
		Assert.True(Camera.main.GetComponent<CameraControl>().currentScript is CameraFollowPlayer);
		Assert.Contains("label \"3\"", seen);
		Assert.Contains("label \"2\"", seen);
		Assert.Contains("label \"1\"", seen);
		Assert.DoesNotContain("icon Rank", seen);
		Assert.True(player.transform.position.x < -4.5f);

		// Rank icon frame 0 means first place, because frames are the rank minus 1.
		string screen = TestGame.Run("frames 60", "screen");
		Assert.Contains("icon Rank [Textures/ranks] frame 0 alpha 1.00", screen);
		Assert.Contains("icon Seconds1 [Textures/digits] frame 1", screen);
		Assert.True(player.transform.position.x > -4);
		Assert.DoesNotContain(Host.log, l => l.StartsWith("Error"));
	}

	[Fact]
	public void AxesDriveAndSteerJumpLiftsBrakingSlowsAndRespawnGoesBack()
	{
		TestGame.ToRace();
		GameObject player = TestGame.Player();
		// The start straight runs toward +x, so z stays within a metre of -37 while the speed
		// passes 8.
		TestGame.Run("axis Vertical 1", "frames 100");
		Assert.True(player.rigidbody.velocity.magnitude > 8);
		Assert.InRange(player.transform.position.z, -38, -36);

		TestGame.Run("key Jump", "frames 15");
		Assert.True(player.transform.position.y > 1);
		TestGame.Run("frames 30");
		Assert.True(player.GetComponent<RacePosition>().mostlyGrounded);

		// A negative axis while moving brakes: the last wheel reports braking, and the speed drops
		// by more than 2 in 30 frames.
		float speed = player.rigidbody.velocity.magnitude;
		TestGame.Run("axis Vertical -1", "frames 30");
		Assert.True(player.GetComponentsInChildren<WheelControl>().Last().braking);
		Assert.True(player.rigidbody.velocity.magnitude < speed - 2);

		TestGame.Run("axis Vertical 1", "axis Horizontal 1", "frames 50", "axis Horizontal 0");
		Assert.True(player.transform.forward.z < -0.5f);

		// Respawn puts the kart at (0, -40) on the ground plane, the point that the crash-recovery
		// test also expects, with waypoint 1 next.
		TestGame.Run("axis Vertical 0", "key Respawn", "frames 60");
		Assert.Equal(new Vector3(0, 0, -40), Utils.FlattenY(player.transform.position));
		Assert.Equal(Wp(1), player.GetComponent<RacePosition>().currentWaypoint);

		// The kart's own steering tuning is the one used: a snappy damp follows the axis at once.
		player.GetComponent<VehicleSetup>().playerSettings.steeringSettings.steeringDamp = 50f;
		TestGame.Run("axis Horizontal 1", "frames 1");
		Assert.True(player.GetComponent<VehicleControls>().steeringInput > 0.9f);
	}

	[Fact]
	public void ALandingOnATiltDrivesOn()
	{
		TestGame.ToRace();
		GameObject player = TestGame.Player();
		TestGame.Run("axis Vertical 1", "frames 100", "key Jump", "frames 15");
		// Frames run until the kart is falling below 0.6, for at most 100 frames, so the tilt
		// lands just before touchdown.
		for (int i = 0; i < 100 && !(player.rigidbody.velocity.y < 0 && player.transform.position.y < 0.6f); i++)
			TestGame.Run("frames 1");
		// Just above the road, nose down and leaning, so a corner of the body comes down first.
		player.transform.rotation *= Quaternion.Euler(30, 0, 30);
		TestGame.Run("frames 100");
		Assert.True(player.rigidbody.velocity.magnitude > 5);
		Assert.True(player.GetComponent<RacePosition>().grounded);
	}

	[Fact]
	public void ASlipJustAfterALandingWithTheThrottleHeldDrivesOnAtANormalSpeed()
	{
		TestGame.ToRace();
		GameObject player = TestGame.Player();
		RacePosition position = player.GetComponent<RacePosition>();
		// The engine spins the wheels up in the air, so on landing they turn faster than the kart moves.
		TestGame.Run("axis Vertical 1", "frames 120", "key Jump");
		// The flag is polled until the kart leaves the road and then until it lands, capped at 100
		// and 200 frames. The slip comes one frame after touchdown.
		for (int i = 0; i < 100 && position.grounded; i++)
			TestGame.Run("frames 1");
		for (int i = 0; i < 200 && !position.grounded; i++)
			TestGame.Run("frames 1");
		TestGame.Run("frames 1");
		player.SendMessage("Slip", 1000f);
		for (int i = 0; i < 200; i++)
		{
			// First throws if the player's engine line is missing. The invariant culture parses
			// the decimal point whatever the locale.
			string engine = TestGame.Run("frames 1", "sounds").Split('\n').First(l => l.StartsWith("Sounds/engine") && l.EndsWith("Kart Red(Clone)"));
			Assert.InRange(float.Parse(Regex.Match(engine, "pitch (\\S+)").Groups[1].Value, CultureInfo.InvariantCulture), 1f, 2f);
			Assert.InRange(player.rigidbody.velocity.magnitude, 0f, 20f);
		}
		Assert.True(player.rigidbody.velocity.magnitude > 5);
	}

	[Fact]
	public void AIKartsDriveTheCourseLapAfterLap()
	{
		TestGame.ToRace();
		// After 3000 frames, every AI line in the dump must end in lap 2 or 3.
		TestGame.Run("frames 3000");
		Assert.All(Racers(), r => Assert.True(r.currentLap >= 2));
		string[] racers = TestGame.Run("cars").Split('\n').Where(l => l.Contains(" Racer ")).ToArray();
		Assert.Equal(3, racers.Length);
		Assert.All(racers, l => Assert.Matches("lap [23]$", l));
	}

	[Fact]
	public void ProgressRanksLapsAndTheHudFollowTheRace()
	{
		TestGame.ToRace();
		GameObject player = TestGame.Player();
		RacePosition pos = player.GetComponent<RacePosition>();
		// The three AI karts and the player hold ranks 1 to 4, each rank once.
		Assert.Equal(new[] { 1, 2, 3, 4 }, Racers().Append(pos).Select(r => r.currentRank).OrderBy(r => r));

		// Driven back once the others have left the grid: the notice comes after two checks, 2 s apart.
		TestGame.Run("frames 150", "axis Vertical -1", "frames 60");
		Assert.DoesNotContain("wrong_way", TestGame.Screen());
		string screen = TestGame.Run("frames 200", "screen");
		Assert.Contains("[Textures/wrong_way]", screen);
		Assert.Contains("[Textures/press_r]", screen);
		// Popups come and go over the notice, and neither takes the other down.
		player.SendMessage("Smirk");
		Assert.Contains("[Textures/wrong_way]", TestGame.Run("frames 125", "screen"));
		HUD.LapPopup("Lap ", 12f);
		screen = TestGame.Run("axis Vertical 1", "frames 200", "screen");
		Assert.DoesNotContain("wrong_way", screen);
		Assert.Contains("label \"Lap 00:12.0\"", screen);
		TestGame.Run("axis Vertical 0", "key Respawn", "frames 100");

		// As AI, the player's kart finishes lap 1 by itself; the 100-second bound ends the wait if
		// it never does.
		player.GetComponent<VehicleSetup>().controlType = CarControlType.AI;
		while (pos.currentLap == 1 && Time.time < 100)
			Host.Frame();
		screen = TestGame.Run("frames 15", "screen");
		Assert.Equal(2, pos.currentLap);
		Assert.DoesNotContain("wrong_way", screen);
		Assert.Contains("label \"Lap 00:", screen);
		// Icon frames count from zero: lap 2 shows frame 1, and rank r shows frame r - 1.
		Assert.Contains("icon Lap [Textures/laps] frame 1", screen);
		Assert.Contains("icon Rank [Textures/ranks] frame " + (pos.currentRank - 1), screen);
		Assert.Contains("[Textures/minimap]", screen);
		Assert.Contains("[Textures/dot_player]", screen);
		Assert.Single(Race().results, r => r.vehicle == player && r.lapTimes.Count == 1);
	}

	[Fact]
	public void LastLapFinishesWithTheResultsTableAndMenuGoesBack()
	{
		TestGame.ToRace();
		// With one lap and the AI at the wheel, the finish comes without input.
		Race().laps = 1;
		GameObject player = TestGame.Player();
		player.GetComponent<VehicleSetup>().controlType = CarControlType.AI;
		while (!RacePhase.finished && Time.time < 100)
			Host.Frame();
		Assert.True(RacePhase.finished);
		Assert.True(LevelLoadingScreen.score > 0);
		string screen = TestGame.Run("frames 400", "screen");
		Assert.Contains("[Textures/race_result]", screen);
		List<RaceData> results = Race().results;
		Assert.True(results.Count(r => r.finished) >= 2);
		string[] rows = screen.Split('\n');
		int last = 0;
		foreach (RaceData rd in results.Where(r => r.finished))
		{
			int at = System.Array.FindIndex(rows, l => l.Contains("label \"" + rd.name + "\""));
			// Finished racers must be listed in results order, each with its icon on the row above
			// and its last pass time on the row below. Because last starts at 0, a missing name
			// (index -1) fails before rows[at - 1] is read.
			Assert.True(at > last);
			Assert.Contains("label [Textures/" + rd.icon.name.Split('/').Last() + "]", rows[at - 1]);
			Assert.Contains(HUD.FormatTime(rd.lastPass), rows[at + 1]);
			last = at;
		}
		TestGame.Run("click CENTER_BUTTON", "frames 60");
		Assert.Contains("scene: _TrackSelectionScreen", TestGame.Screen());
	}

	[Fact]
	public void PauseControlsQuitSoundAndFullscreenIcons()
	{
		TestGame.ToRace();
		// A quick pause and unpause: the HUD fades back in, not out for the rest of the race.
		string quick = TestGame.Run("frames 60", "key Pause", "frames 10", "key Pause", "frames 150", "screen");
		Assert.Matches(@"icon Rank \[Textures/ranks\] frame \d alpha 1\.00", quick);
		TestGame.Run("key Pause", "frames 5");
		float t = Race().timer.time;
		string screen = TestGame.Run("frames 20", "screen");
		Assert.True(Pause.paused);
		// Over 20 paused frames the race timer does not move.
		Assert.Equal(t, Race().timer.time);
		// The sound and fullscreen icons stay while the HUD fades out.
		Assert.Contains("icon Sound [Textures/sound_all] frame 0 alpha 1.00", screen);
		Assert.Contains("button \"Back to the race\"", screen);
		TestGame.Run("click BACK_TO_GAME", "frames 5");
		Assert.False(Pause.paused);
		Assert.DoesNotContain("Back to the race", TestGame.Screen());

		// The help icon also pauses. From there the exit button asks before quitting, and the
		// right button, No, resumes the race.
		TestGame.Run("click HELP_ICON", "frames 5");
		Assert.True(Pause.paused);
		screen = TestGame.Run("click HUD_EXIT_GAME", "frames 5", "screen");
		Assert.Contains("label \"Quit the race?\"", screen);
		Assert.Contains("button \"No\"", screen);
		TestGame.Run("click BUTTON_RIGHT", "frames 5");
		Assert.False(Pause.paused);
		Assert.DoesNotContain("Quit the race?", TestGame.Screen());

		// One click moves sound from all to effects only.
		TestGame.Run("click SOUND_ICON", "frames 5");
		Assert.Equal(GameSettings.AudioMode.effectsOnly, GameSettings.audioMode);
		Assert.Contains("icon Sound [Textures/sound_effects]", TestGame.Screen());
		TestGame.Run("click FULLSCREEN_ICON", "frames 5");
		Assert.True(Screen.fullScreen);
		Assert.Contains("icon FullScreen [Textures/fullscreen]", TestGame.Screen());

		screen = TestGame.Run("click EXIT_ICON", "frames 5", "screen");
		Assert.True(Pause.paused);
		Assert.Contains("label \"Quit the race?\"", screen);
		// Confirming with the left button leaves for track selection and clears the pause, so it
		// does not carry into the next scene.
		TestGame.Run("click BUTTON_LEFT", "frames 60");
		Assert.Contains("scene: _TrackSelectionScreen", TestGame.Screen());
		Assert.False(Pause.paused);
	}

	// Waypoints count only in order: the player may skip one, an AI kart none; the first crossing
	// of the start line begins lap 1, the next ones complete laps, the one before the last pops up
	// "Final lap!".
	[Fact]
	public void WaypointsCountInOrderLenientlyForThePlayerOnly()
	{
		TestGame.ToRace();
		Race().laps = 2;
		GameObject player = TestGame.Player();
		RacePosition pos = player.GetComponent<RacePosition>();
		RacePosition ai = Racers().First();
		// An AI kart that skips waypoint 0 still waits for it.
		DriveThrough(ai.gameObject, 1);
		Assert.Equal(Wp(0), ai.currentWaypoint);

		// The player may skip waypoint 0, and lap 1 starts. Jumping to 4 while 2 is expected skips
		// two waypoints and is ignored.
		DriveThrough(player, 1);
		Assert.Equal(Wp(2), pos.currentWaypoint);
		Assert.Equal(1, pos.currentLap);
		DriveThrough(player, 4);
		Assert.Equal(Wp(2), pos.currentWaypoint);
		// Each of 3, 5 and 7 skips one waypoint, so all three count: 2 is expected, 3 makes 4
		// next, 5 makes 6 next, and 7 makes 8 next.
		for (int i = 3; i <= 8; i += 2)
			DriveThrough(player, i);
		Assert.Equal(Wp(8), pos.currentWaypoint);
		Assert.Equal(1, pos.currentRank);
		// With laps at 2, the crossing that starts lap 2 shows the final-lap popup.
		DriveThrough(player, 0);
		Assert.Equal(2, pos.currentLap);
		Assert.Contains("label \"Final lap! 00:", TestGame.Screen());
		Assert.False(RacePhase.finished);
		for (int i = 1; i <= 8; i++)
			DriveThrough(player, i);
		DriveThrough(player, 0);
		Assert.True(RacePhase.finished);
		Assert.Equal(player, Race().results[0].vehicle);
	}

	// Respawn does nothing before the start; a kart left upside down is put back upright at its
	// previous waypoint after the recovery wait.
	[Fact]
	public void RespawnWaitsForTheStartAndCrashRecoveryPutsTheKartBack()
	{
		TestGame.ToTrackSelection();
		TestGame.Run("click PLAY", "frames 60", "click PLAY");
		while (TestGame.Player() == null)
			Host.Frame();
		// Respawn is pressed during the intro, and the kart stays on the grid.
		TestGame.Run("frames 100", "key Respawn", "frames 60");
		GameObject player = TestGame.Player();
		Assert.InRange(player.transform.position.x, -6.5f, -4);
		while (!RacePhase.inProgress)
			Host.Frame();

		TestGame.Run("axis Vertical 1", "frames 100", "axis Vertical 0");
		Assert.Equal(Wp(0), player.GetComponent<RacePosition>().previousWaypoint);
		// Waypoint 0 is now behind the kart; it is turned upside down and lifted 1 above the road.
		player.transform.rotation = Quaternion.Euler(0, 90, 180);
		player.transform.position += Vector3.up;
		TestGame.Run("frames 100");
		Assert.True(player.GetComponent<RacePosition>().crashed);
		TestGame.Run("frames 200");
		Assert.True(player.transform.up.y > 0.9f);
		Assert.True(Vector3.Distance(Utils.FlattenY(player.transform.position), new Vector3(0, 0, -40)) < 5);
	}
}
