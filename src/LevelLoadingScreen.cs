/*
 * Runs the loading screen shown before a race. Start fades in, advances the tournament when one is
 * running and picks the level to load, then waits for the level's stream while filling the
 * progress bar. It also keeps the bar up for at least minLoadingTime. Alongside this, ShowTip
 * cycles translated tips. OnGUI draws the bar until loading ends, then starts FadeOutAndLoad once,
 * guarded by the completed flag. The static fields carry the chosen level, the tournament state
 * and the score across scene loads; LevelSelect sets them before this scene starts.
 */
using UnityEngine;
using System.Collections;

public class LevelLoadingScreen : MonoBehaviour
{
	private const uint cypher = 0xA4BF9D3A;
	/// <summary>
	/// Starting the backing field at the constant itself makes score read 0, because x ^ c ^ c ==
	/// x.
	/// </summary>
	private static uint _score = cypher;
	public static uint score
	{
		get{ return _score ^ cypher; }
		set{ _score = value ^ cypher; }
	}

	public static Levels.LevelData level;
	public static Levels.TournamentData tournament;
	public static int tournamentProgress = 0;
	public static bool tournamentFinished {
		// With no tournament this counts as finished; otherwise it is finished once progress
		// reaches the last index, e.g. 3 indices are finished at progress 2.
		get { return tournament == null ? true : tournamentProgress >= tournament.indices.Count - 1; }
	}
	public static bool tournamentMode { get { return tournament != null; } }

	public float tipCycleTime = 5;
	public float minLoadingTime = 0.5f;
	public Texture2D barFG;
	public GUIStyle button;
	public GUIStyle tip;

	private float progress = 0.0f;
	private float tipAlpha = 0f;
	private bool loadingFinished = false;
	public Tips tips;
	private string tipText;
	private Translator translator;
	private bool completed;

	// Use this for initialization
	IEnumerator Start()
	{
		Fader.Maxxed();
		if (tournament != null) {
			tournamentProgress++;
			// LevelSelect.Apply sets progress to -1, so the first loading screen of a cup
			// increments it to 0 and loads the cup's first level.
			level = Levels.all[tournament.indices[tournamentProgress]];
		}
		translator = Languages.GetTranslator("loading");
		yield return Fader.FadeIn(0.5f);

		if (level != null) {
			tips.GetTipsForLevel(level.levelName);
		}else{
			// With no level chosen, tips are still looked up under a fixed name, so only sets
			// using that name or the general tips apply.
			tips.GetTipsForLevel("hoeba");
		}

		progress = 0;
		float time = Time.time;
		StartCoroutine("ShowTip");
		// When level is null the wait is skipped entirely and only the minimum-time padding runs.
		if(level != null)
		while (!Application.CanStreamedLevelBeLoaded(level.levelName))
		{
			progress = Application.GetStreamProgressForLevel(level.levelName);
			yield return null;	
		}
		// A fast load is padded by replaying the bar from 0 over the full minLoadingTime, not just
		// the remaining time.
		if (Time.time - time < minLoadingTime)
			yield return StartCoroutine("FakeProgress");
		loadingFinished = true;
	}

	IEnumerator FakeProgress() {
		Timer timer = new Timer(minLoadingTime);
		while (timer) {
			progress = timer.progress;
			yield return null;
		}
	}

	/// <summary>
	/// Each cycle fades a tip in over 0.2 s and holds it for tipCycleTime minus both fades (5 - 0.4
	/// = 4.6 s by default). It then fades the tip out and restarts itself to show the next tip.
	/// </summary>
	IEnumerator ShowTip()
	{
		tipText = tips.tip;
		float fadetime = 0.2f;
		tipAlpha = 0;
		Timer timer = new Timer(fadetime);
		while(timer)
		{
			tipAlpha = timer.progress;
			yield return null;
		}
		yield return new WaitForSeconds(tipCycleTime - 2*fadetime);
		timer = new Timer(fadetime);
		while(timer)
		{
			tipAlpha = 1- timer.progress;
			yield return null;
		}
		StartCoroutine("ShowTip");
	}
	
	private IEnumerator FadeOutAndLoad()
	{
		float fadeTime = 0.5f;
		Fader.Clear();
		// The screen fade is not awaited; it runs alongside the music fade of the same length.
		Fader.FadeOut(fadeTime);
		yield return MenuMusic.FadeOut(fadeTime);
		// One extra frame passes after the fades before the scene switch.
		yield return null;
		if(level != null)
			Application.LoadLevel(level.levelName);
	}
	
	void StartAfterLoadComplete()
	{
		if(!completed)
		{
			StartCoroutine("FadeOutAndLoad");
			completed = true;
		}
	}

	void ButtonAfterLoadComplete() {
		if (ButtonManager.Button("START_BUTTON", new GUIContent(translator.Translate("Play"))) && !completed) {
			StartCoroutine("FadeOutAndLoad");
			completed = true;
		}
	}

	void OnGUI()
	{
		GUI.depth = 0;
		if (loadingFinished) {
			StartAfterLoadComplete();
		}else{
			Master2D.Image("LOADINGTEXT");
			Master2D.Image("LOADINGBAR");
			Utils.SimpleStatBar(Master2D.Rectangle("LOADINGBAR"), barFG, progress, Utils.DrainDirection.left);
		}
		// Tip opacity comes only from GUI.color alpha, which ShowTip animates.
		GUI.color = new Color(1, 1, 1, tipAlpha);
		// The eight offsets of 2 pixels draw a black outline around the tip text on all sides and
		// diagonals.
		Master2D.TextWithOutline(Master2D.Rectangle("TIP"), tipText, tip, Color.black, new Vector2[] {new Vector2(2, 2), new Vector2(-2, -2), new Vector2(-2, 2), new Vector2(2, -2), new Vector2(0, 2), new Vector2(0, -2), new Vector2(-2, 0), new Vector2(2, 0)});
	}
}
