/*
 * Runs the startup loading screen. It waits until the track selection scene can be loaded, keeps
 * the bar visible for at least a second, and then shows a start button that fades out and loads
 * that scene.
 */
using UnityEngine;
using System.Collections;

public class LoadingScreen : MonoBehaviour
{
	public static string levelName = "_TrackSelectionScreen";
	private float minLoadingTime = 1f;
	public Texture2D barFG;

	private bool loadingFinished = false;
	private Translator translator;
	private float progress = 0.0f;
	private bool completed;

	// Use this for initialization
	IEnumerator Start()
	{
		translator = Languages.GetTranslator("loading");
		float time = Time.time;
		while (!Application.CanStreamedLevelBeLoaded(levelName))
		{
			progress = Application.GetStreamProgressForLevel(levelName);
			yield return null;	
		}
		if (Time.time - time < minLoadingTime)
			yield return StartCoroutine("FakeProgress");
		// Loads that finish during the wait leave the last stream value, which can be below 1, so
		// the bar is forced full here.
		progress = 1;
		loadingFinished = true;
	}

	IEnumerator FakeProgress() {
		Timer timer = new Timer(minLoadingTime);
		while (timer) {
			progress = timer.progress;
			yield return null;
		}
	}

	private IEnumerator FadeOutAndLoad()
	{
		float fadeTime = 0.5f;
		Fader.Clear();
		yield return Fader.FadeOut(fadeTime);
		yield return null;
		Application.LoadLevel(levelName);
	}
	
	void OnGUI()
	{
		Master2D.Image("BACKGROUND");
		Master2D.Image("LOGO");
		if (loadingFinished) {
			// completed stops a second click from starting another fade and load.
			if (ButtonManager.Button("STARTBUTTON", new GUIContent(translator.Translate("BeginGame")), 25) && !completed) {
				StartCoroutine("FadeOutAndLoad");
				completed = true;
			}
		}else{
			Master2D.Image("LOADINGTEXT");
			Master2D.Image("LOADINGBAR");
			Utils.SimpleStatBar(Master2D.Rectangle("LOADINGBAR"), barFG, progress, Utils.DrainDirection.left);
		}
	}
}
