// Rules of the shared pieces that the screens and the race rest on.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SharedTests
{
	[Fact]
	public void RealTimeTimersRunWhilePausedAndScaledOnesStop()
	{
		TestGame.Boot();
		Timer scaled = new Timer(0.5f);
		Timer real = new Timer(0.5f, true);
		Pause.paused = true;
		TestGame.Run("frames 30");
		// A timer reads true while still running: after 30 paused frames the scaled one has not
		// advanced, while the real-time one has run out at progress 1.
		Assert.True(scaled);
		Assert.False(real);
		Assert.Equal(1f, real.progress);
		Pause.ForceUnpauze();
		TestGame.Run("frames 30");
		Assert.False(scaled);
	}

	[Fact]
	public void PrefsAreKeptEncodedAndReadBack()
	{
		TestGame.Boot();
		// A missing key returns the given default.
		Assert.Equal(7, EncryptedPrefs.GetInt("_csl", 7));
		EncryptedPrefs.Set("_csl", "3");
		// The value is not stored under its plain key.
		Assert.False(PlayerPrefs.HasKey("_csl"));
		Assert.Equal(3, EncryptedPrefs.GetInt("_csl", 0));
		Assert.Equal("3", EncryptedPrefs.Get("_csl", "u"));
	}

	[Fact]
	public void TranslatorGivesTextsAndPassesUnknownIdsThrough()
	{
		Translator popups = Languages.GetTranslator("popups");
		Assert.NotEqual("speed", popups.Translate("speed"));
		// An unknown id comes back unchanged.
		Assert.Equal("Already translated!", popups.Translate("Already translated!"));
		Assert.Equal("Start", Languages.GetTranslator("loading").Translate("BeginGame"));
	}

	[Fact]
	public void RandomPicksFollowTheOddsAndIndicesWrapBothWays()
	{
		TestGame.Boot();
		List<string> items = new List<string> { "a", "b", "c" };
		for (int i = 0; i < 20; i++)
			Assert.Equal("b", Utils.PickRandom(items, new List<float> { 0f, 1f, 0f }));
		Assert.Null(Utils.PickRandom(new List<string>(), new List<float>()));
		// Cycle wraps both ways: -1 becomes 2 and 3 becomes 0; CyclicAdd gives (4 + 2) mod 5 = 1.
		Assert.Equal(2, (-1).Cycle(3));
		Assert.Equal(0, 3.Cycle(3));
		Assert.Equal(1, Utils.CyclicAdd(4, 2, 5));
	}
}
