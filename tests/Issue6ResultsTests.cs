using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class Issue6ResultsTests
{
	[Fact]
	public void Scratch()
	{
		var o = new System.Text.StringBuilder();
		TestGame.Boot();
		RacePhase.inProgress = false;
		Levels.standings.Score(VehicleIdentity.Green, 20, null, "Fern", true);
		Levels.standings.Score(VehicleIdentity.Red, 12, null, "Ruby", false);
		Levels.standings.Score(VehicleIdentity.Blue, 8, null, "Skye", false);
		Levels.standings.Score(VehicleIdentity.Yellow, 2, null, "Sunny", false);
		Application.LoadLevel("_TournamentResult");
		for (int i = 0; i < 30; i++) {
			Host.Frames(10);
			o.Append("t " + Time.time + "\n");
			foreach (var ci in Host.Live<CarInterface>()) {
				var a = ci.GetComponent<DriverAnimation>().driver;
				o.Append(ci.name + " " + ci.transform.position + " kin " + ci.rigidbody.isKinematic + " win " + a.IsPlaying("win") + " lose " + a.IsPlaying("lose") + " idle " + a.IsPlaying("idle") + "\n");
			}
		}
		o.Append(TestGame.Run("screen"));
		o.Append(string.Join("\n", Host.log.Where(l => !l.StartsWith("Log"))));
		File.WriteAllText("/tmp/art6/out.txt", o.ToString());
	}
}
