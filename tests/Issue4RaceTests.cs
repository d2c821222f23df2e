using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class Issue4RaceTests
{
	static void Race()
	{
		TestGame.Boot();
		TestGame.Run("frames 100", "click STARTBUTTON", "frames 60", "click PLAY", "frames 60", "click PLAY", "frames 120");
		for (int i = 0; i < 1000 && !RacePhase.inProgress; i++)
			Host.Frame();
		Assert.True(RacePhase.inProgress);
	}

	[Fact]
	public void Scratch4()
	{
		var o = new System.Text.StringBuilder();
		TestGame.Boot();
		TestGame.Run("frames 100", "click STARTBUTTON", "frames 60", "click PLAY", "frames 60", "click PLAY", "frames 20");
		o.Append(TestGame.Run("cars", "screen"));
		o.Append("blockPause " + TestGame.Find<CameraIntroPhase>().blockPause + " cam " + Camera.main.transform.position + "\n");
		o.Append(TestGame.Run("key Pause", "frames 2"));
		o.Append("paused " + Pause.paused + " controls " + TestGame.Find<Controls>().enabled + "\n");
		o.Append(TestGame.Run("axis Vertical 1"));
		for (int i = 0; i < 400 && !RacePhase.inProgress; i++) { Host.Frame(); if (i % 20 == 0) o.Append(i + " " + TestGame.Run("screen").Replace("\n", "|") + " cam " + Camera.main.transform.position + " blk " + TestGame.Find<CameraIntroPhase>().blockPause + "\n"); }
		o.Append(TestGame.Run("cars", "screen"));
		for (int i = 0; i < 8; i++) o.Append(TestGame.Run("frames 5", "screen").Split('\n').Where(l => l.Contains("Rank")).FirstOrDefault() + "\n");
		o.Append(TestGame.Run("cars"));
		GameObject p = TestGame.Player();
		RacePosition rp = p.GetComponent<RacePosition>();
		p.GetComponent<VehicleSetup>().controlType = CarControlType.AI;
		while (rp.currentLap == 1) Host.Frame();
		o.Append(TestGame.Run("screen", "sounds"));
		o.Append(TestGame.Run("frames 100", "screen"));
		o.Append(string.Join("\n", Host.log.Where(l => !l.StartsWith("Log"))));
		File.WriteAllText("/tmp/art4/out4.txt", o.ToString());
	}

	[Fact]
	public void Scratch3()
	{
		var o = new System.Text.StringBuilder();
		Race();
		o.Append(TestGame.Run("frames 60", "key Pause", "frames 5", "screen"));
		o.Append("paused " + Pause.paused + " t " + Time.time + "\n");
		o.Append(TestGame.Run("frames 50"));
		o.Append("paused " + Pause.paused + " t " + Time.time + "\n");
		o.Append(TestGame.Run("click BACK_TO_GAME", "frames 5", "screen"));
		o.Append("paused " + Pause.paused + " t " + Time.time + "\n");
		o.Append(TestGame.Run("click HELP_ICON", "frames 5", "screen"));
		o.Append("paused " + Pause.paused + " t " + Time.time + "\n");
		o.Append(TestGame.Run("click HUD_EXIT_GAME", "frames 5", "screen"));
		o.Append("paused " + Pause.paused + "\n");
		o.Append(TestGame.Run("click BUTTON_RIGHT", "frames 5", "screen"));
		o.Append("paused " + Pause.paused + "\n");
		o.Append(TestGame.Run("click EXIT_ICON", "frames 5", "screen"));
		o.Append("paused " + Pause.paused + "\n");
		o.Append(TestGame.Run("click SOUND_ICON", "frames 5", "screen", "sounds"));
		o.Append("audio " + GameSettings.audioMode + "\n");
		o.Append(TestGame.Run("click FULLSCREEN_ICON", "frames 5", "screen"));
		o.Append("full " + Screen.fullScreen + " " + Screen.width + "\n");
		o.Append(TestGame.Run("click BUTTON_LEFT", "frames 60", "screen"));
		o.Append("paused " + Pause.paused + "\n");
		o.Append(string.Join("\n", Host.log.Where(l => !l.StartsWith("Log"))));
		File.WriteAllText("/tmp/art4/out3.txt", o.ToString());
	}

	[Fact]
	public void Scratch2()
	{
		var o = new System.Text.StringBuilder();
		Race();
		GameObject p = TestGame.Player();
		RacePosition rp = p.GetComponent<RacePosition>();
		o.Append(TestGame.Run("axis Vertical 1", "frames 100", "cars"));
		o.Append("wp " + rp.previousWaypoint.name + " -> " + rp.currentWaypoint.name + "\n");
		o.Append(TestGame.Run("key Jump"));
		for (int i = 0; i < 40; i++) { Host.Frame(); if (i % 4 == 0) o.Append("y " + p.transform.position.y + " grounded " + rp.mostlyGrounded + "\n"); }
		o.Append(TestGame.Run("frames 50", "cars", "sounds"));
		o.Append(TestGame.Run("key Respawn", "frames 10", "screen", "frames 40", "cars", "frames 60", "cars", "screen"));
		o.Append("wp " + rp.previousWaypoint.name + " -> " + rp.currentWaypoint.name + "\n");
		// flip
		p.transform.rotation = Quaternion.Euler(0, 0, 180);
		p.transform.position += Vector3.up * 2;
		for (int i = 0; i < 30; i++) { TestGame.Run("frames 20"); o.Append(TestGame.Run("cars").Split('\n')[0] + " up " + p.transform.up.y + " crashed " + rp.crashed + "\n"); }
		o.Append(string.Join("\n", Host.log.Where(l => !l.StartsWith("Log"))));
		File.WriteAllText("/tmp/art4/out2.txt", o.ToString());
	}

	[Fact]
	public void Scratch()
	{
		var o = new System.Text.StringBuilder();
		Race();
		o.Append("start time " + Time.time + "\n");
		TestGame.Player().GetComponent<VehicleSetup>().controlType = CarControlType.AI;
		int f = 0;
		while (!RacePhase.finished && f < 20000) { Host.Frame(); f++; if (f % 250 == 0) o.Append(TestGame.Run("cars")); }
		o.Append("frames " + f + " time " + Time.time + "\n");
		o.Append(TestGame.Run("frames 5", "screen", "cars"));
		o.Append("score " + LevelLoadingScreen.score + "\n");
		o.Append(TestGame.Run("click CENTER_BUTTON", "frames 60", "screen"));
		o.Append(string.Join("\n", Host.log.Where(l => !l.StartsWith("Log"))));
		File.WriteAllText("/tmp/art4/out.txt", o.ToString());
	}
}
