/*
 * Boots the game and checks the start screen's art and Start button, then that STARTBUTTON opens
 * track selection with no errors logged.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void StartShowsTheBeginButtonAndOpensTrackSelection()
	{
		TestGame.Boot();
		TestGame.Run("frames 100");
		string screen = TestGame.Screen();
		Assert.Contains("scene: _LoadingScreen", screen);
		Assert.Contains("[Textures/background]", screen);
		Assert.Contains("[Textures/logo]", screen);
		Assert.Contains("button \"Start\"", screen);
		TestGame.Run("click STARTBUTTON", "frames 60");
		Assert.Contains("scene: _TrackSelectionScreen", TestGame.Screen());
		// Only log lines beginning with "Error" fail the test.
		Assert.DoesNotContain(UnityEngine.Host.log, l => l.StartsWith("Error"));
	}
}
