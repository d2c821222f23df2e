/*
 * Drives the Next and Back buttons on the level and car selection screens. Next on the level
 * screen saves the choice and moves to car selection. On the car screen, Next applies the car
 * choice, restores gravity and loads the race loading screen, and Back returns to track selection.
 */
using UnityEngine;
using System.Collections;

public class Play : MonoBehaviour {
	public enum ScreenType {
		levelSelect,
		carSelect,
	}
	private Translator translator;
	public FlyInAnimation buttonFlyIn;
	public bool canPlay;
	private bool go;
	public ScreenType type = ScreenType.levelSelect;

	void Awake()
	{
		// Gravity is zeroed while the menus are up; FadeOutAndGo restores the game's gravity
		// before the race loads.
		Physics.gravity = Vector3.zero;	
	}

	// Use this for initialization
	IEnumerator Start () {
		Pause.ForceUnpauze();
		translator = Languages.GetTranslator("mainmenu");
		yield return AdditiveSceneLoader.WaitForLoading();
		buttonFlyIn.Play();
		go = true;
	}
	
	void OnGUI () {
		if (go) {
			buttonFlyIn.BeginAnimate();
			// canPlay is set from outside, by LevelSelect once its lists are ready, so the button
			// stays inactive until then.
			GUI.enabled = canPlay;
			if (ButtonManager.Button("PLAY", new GUIContent(translator.Translate("Next")))) {
				if (type == ScreenType.carSelect) {
					StartCoroutine("FadeOutAndGo");
				}else{
					StartCoroutine("FadeOutAndNext");
				}
			}
			if (type == ScreenType.carSelect && ButtonManager.Button("BACK", new GUIContent(translator.Translate("Back")))) {
				// This repeats the check in the condition above.
				if (type == ScreenType.carSelect) {
					StartCoroutine("FadeOutAndPrevious");
				}
			}
			GUI.enabled = true;
			buttonFlyIn.EndAnimate();
		}
	}
	
	private IEnumerator FadeOutAndGo() {
		yield return Fader.FadeOut(0.5f);
		
		Physics.gravity = GameSettings.gravity;
		CarSelectionScreen.Apply();
		Utils.LoadScene("_LevelLoadingScreen");
	}
	
	private IEnumerator FadeOutAndNext() {
		LevelSelect.Apply();
		yield return Utils.LoadScene("_CarSelectionScreen");
	}

	private IEnumerator FadeOutAndPrevious() {
		// Apply does nothing when no LevelSelect is alive in the scene.
		LevelSelect.Apply();
		yield return Utils.LoadScene("_TrackSelectionScreen");
	}
}
