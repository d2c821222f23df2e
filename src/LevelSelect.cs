/*
 * Runs the track selection screen, which has a single-race tab with one thumbnail per level and a
 * tournament tab listing each cup's levels. The static selection, cupSelection and currentTab
 * survive scene reloads, so returning to this screen restores the last choice. Play calls Apply,
 * which copies the choice into LevelLoadingScreen's statics through the live instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelSelect : MonoBehaviour {
	public GUIStyle trackTitleStyle;
	public GUIStyle tournamentNameStyle;
	public GUIStyle tournamentRowStyle;
	public GUIStyle difficultyPreStyle;
	public GUIStyle difficultyStyle;
	public Texture2D titleBG;
	public Texture2D normalBG;
	public float fadeTime = 0.3f;
	/// <summary>
	/// curTex and alpha are driven by FadeOutIn and read by OnGUI to cross-fade level thumbnails.
	/// </summary>
	private Texture2D curTex;
	public Texture2D selectDot;
	public Texture2D unselectDot;
	private float alpha = 0;
	public static int selection = 0;
	public static int cupSelection = 0;
	List<Levels.LevelData> levels;
	List<Levels.TournamentData> tournaments;
	private static LevelSelect instance;
	public GUIStyle backgroundLineStyle;
	public FlyInAnimation frameFlyIn;
	public FlyInAnimation headerFlyIn;
	private Translator translator;
	public enum Tab {
		singleRace,
		tournament,
	}
	private static Tab currentTab = Tab.singleRace;

	// Use this for initialization
	IEnumerator Start () {
		instance = this;
		useGUILayout = false;
		// The component stays disabled, so OnGUI is not called, until the additive scenes and
		// translations are ready and the level lists can be read.
		enabled = false;
		translator = Languages.GetTranslator("mainmenu");
		// Opening this screen clears the tournament standings and the score, so each visit starts
		// fresh.
		Levels.standings.Clear();
		LevelLoadingScreen.score = 0;
		
		yield return AdditiveSceneLoader.WaitForLoading();
		yield return Languages.WaitForTranslator();
		frameFlyIn.Play();
		headerFlyIn.Play();
		enabled = true;

		levels = Levels.all;
		tournaments = Levels.tournaments;
		
		// The remembered indices are re-wrapped through SetLevel and SetCup in case the lists
		// changed size.
		SetLevel(selection);
		SetCup(cupSelection);

		// The Play button stays inactive until this point, because Apply needs the level lists
		// filled here.
		GameObject.FindWithTag("Play").GetComponent<Play>().canPlay = true;
	}

	void OnDestroy() {
		instance = null;
	}

	public static void Apply() {
		// With no live instance, such as on a screen without this component, the stored level and
		// tournament are left unchanged.
		if (instance == null)
			return;
		LevelLoadingScreen.tournamentProgress = -1;
		if (currentTab == Tab.singleRace)
		{
			LevelLoadingScreen.level = instance.levels[LevelSelect.selection];
			LevelLoadingScreen.tournament = null;
		}else{
			LevelLoadingScreen.level = null;
			LevelLoadingScreen.tournament = instance.tournaments[cupSelection];
		}
	}

	void SetLevel(int idx) {
		// Cycle is applied so that the arrow buttons can pass selection - 1 or Count and wrap
		// around the list.
		idx = idx.Cycle(levels.Count);
		selection = idx;
		StartCoroutine(FadeOutIn(levels[idx].mainMenuThumb));
	}

	void SetCup(int idx) {
		idx = idx.Cycle(tournaments.Count);
		cupSelection = idx;
	}

	IEnumerator FadeOutIn(Texture2D thumb) {
		if (curTex != null) {
			float startAlpha = alpha;
			float endAlpha = 0;
			// The fade length scales with how far alpha has to travel: from alpha 0.5 with
			// fadeTime 0.3 the fade out takes 0.15 s.
			Timer t = new Timer(fadeTime * startAlpha);
			while (t) {
				alpha = Mathf.Lerp(startAlpha, endAlpha, t.progress);
				yield return null;
			}
			alpha = endAlpha;
		}
		curTex = thumb;
		// A level without a thumbnail leaves alpha at 0, so nothing is drawn.
		if (curTex != null) {
			float startAlpha  = alpha;
			float endAlpha = 1;
			Timer t = new Timer(fadeTime * (endAlpha - startAlpha));
			while (t) {
				alpha = Mathf.Lerp(startAlpha, endAlpha, t.progress);
				yield return null;
			}
			alpha = endAlpha;
		}
	}

	/// <summary>
	/// Draws one dot per item, centred in DOT_AREA, and returns the index of a clicked dot, or the
	/// input selection if none was clicked. For example, 5 dots 20 wide in a 200-wide area start 50
	/// past its left edge.
	/// </summary>
	int RenderDots(int count, int selected) {
		Rect rootArea = Master2D.Rectangle("DOT_AREA");
		// The (0, 0) element gives the size of a single dot; only its x is changed in the loop.
		Rect area = Master2D.Rectangle("DOT_AREA", 0, 0);
		float totalWidth = area.width * count;
		float x = rootArea.x + (rootArea.width - totalWidth) * 0.5f;
		for (int i = 0; i < count; i++) {
			area.x = x;
			if (i == selected) {
				// The selected dot is drawn as a button too, but clicking it returns the same
				// index.
				ButtonManager.DrawImageButton(area, "DOT_AREA"+i, selectDot, new Color(0.5f, 1, 0.7f, 1));
			}else if (ButtonManager.DrawImageButton(area, "DOT_AREA"+i, unselectDot, new Color(0.5f, 1, 0.7f, 1))) {
				selected = i;
			}
			x += area.width;
		}
		return selected;
	}

	void OnGUI () {
		// The header animates on its own, while the frame animation wraps all the content below
		// until EndAnimate.
		headerFlyIn.BeginAnimate();
		headerFlyIn.EndAnimate();
		frameFlyIn.BeginAnimate();
		GUI.Label(Master2D.Rectangle("LEVEL_AREA"), string.Empty, backgroundLineStyle);

		if (currentTab == Tab.singleRace) {
			if (curTex != null && alpha > 0) {
				GUI.color = new Color(1, 1, 1, alpha);
				GUI.DrawTexture(Master2D.Rectangle("THUMB_AREA"), curTex);
				GUI.color = Color.white;
			}
			GUI.Label(Master2D.Rectangle("TRACK_NAME"), levels[selection].screenName, trackTitleStyle);
			if (levels.Count > 1) {
				int s = RenderDots(levels.Count, selection);
				if (s != selection) {
					SetLevel(s);
				}
				if (ButtonManager.ArrowButton("BUTTON_LEFT")) {
					SetLevel(selection - 1);
				}
				if (ButtonManager.ArrowButton("BUTTON_RIGHT")) {
					SetLevel(selection + 1);
				}
			}
		}else{
			GUI.DrawTexture(Master2D.Rectangle("CUP_LIST", 0, 0), titleBG);
			GUI.Label(Master2D.Rectangle("CUP_LIST", 0, 0), translator.Translate(tournaments[cupSelection].cupNameID), tournamentNameStyle);
			for (int i = 0; i < tournaments[cupSelection].indices.Count; i++) {
				GUI.DrawTexture(Master2D.Rectangle("CUP_LIST", 0, i + 1), normalBG);
				GUI.Label(Master2D.Rectangle("CUP_LIST", 0, i + 1), levels[tournaments[cupSelection].indices[i]].screenName, tournamentRowStyle);
			}
			Master2D.GetElement2D("CUP_FLASH").rotation.angle += Time.deltaTime * 20;
			Master2D.Image("CUP_FLASH");
			GUI.DrawTexture(Master2D.Rectangle("CUP"), tournaments[cupSelection].cupImage);
			if (tournaments.Count > 1) {
				// Dot indices are always within range, so the result is stored directly without
				// SetCup's wrapping.
				cupSelection = RenderDots(tournaments.Count, cupSelection);
				if (ButtonManager.ArrowButton("BUTTON_LEFT")) {
					SetCup(cupSelection - 1);
				}
				if (ButtonManager.ArrowButton("BUTTON_RIGHT")) {
					SetCup(cupSelection + 1);
				}
			}
		}
		// The active tab is drawn as a tab, but it turns into a clickable button while the mouse
		// is over it.
		if (currentTab == Tab.tournament && !Master2D.Rectangle("TOURNAMENT").Contains(Event.current.mousePosition)) {
			ButtonManager.Tab("TOURNAMENT", new GUIContent(translator.Translate("TOURNAMENT")));
		}else{
			if (ButtonManager.Button("TOURNAMENT", new GUIContent(translator.Translate("TOURNAMENT")))) {
				currentTab = Tab.tournament;
			}
		}
		if (currentTab == Tab.singleRace && !Master2D.Rectangle("SINGLE_RACE").Contains(Event.current.mousePosition)) {
			ButtonManager.Tab("SINGLE_RACE", new GUIContent(translator.Translate("SINGLE_RACE")));
		}else{
			if (ButtonManager.Button("SINGLE_RACE", new GUIContent(translator.Translate("SINGLE_RACE")))) {
				currentTab = Tab.singleRace;
			}
		}
		frameFlyIn.EndAnimate();
		Master2D.Image("TRACK_TITLE");
	}
}
