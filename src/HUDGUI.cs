/*
 * Draws the race HUD with immediate-mode GUI: the lap popup, stacked unlock popups, the wrong-way
 * warning, the quit query, the control overview, and the race or tournament results with their
 * navigation buttons. Each show property stores its flag and sets the component's enabled state,
 * which decides whether OnGUI runs. For the wrong-way, quit and popup paths that state comes from
 * anyShown. Start gathers the race, translator, controls and car interfaces after the additive
 * scenes finish loading, then subscribes to unlocks, which become Popup components through
 * Unlocked. The results screen can submit the running score or open the highscore scene over the
 * race.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
 
public class HUDGUI : MonoBehaviour {
	public GUIStyle lapPopupStyle;
	public GUIStyle popupStyle;
	public GUIStyle buttonStyle;
	public GUIStyle scoreNumberStyle;
	public GUIStyle popupQueryStyle;
	public GUIStyle submittedText;
	
	public Texture2D backgroundTexture;
	public Texture2D raceResult;
	public Texture2D tournamentResult;
	public Texture2D highlight;
	public Texture2D[] resultNumbers;
	/// <summary>
	/// Master2D element ids for the result art, header row and table; the tournament variant of
	/// each is used whenever showTournament is set.
	/// </summary>
	public string normalHeaderE2D = "RESULT_HEADER";
	public string tournamentHeaderE2D = "RESULT_HEADER_TOURNAMENT";
	public string normalArtE2D = "RESULT_ART";
	public string tournamentArtE2D = "RESULT_ART_TOURNAMENT";
	public string normalTableE2D = "RESULT_TABLE";
	public string tournamentTableE2D = "RESULT_TABLE_TOURNAMENT";

	public string lapSound = "lastround";
	public float popupTime = 5.0f;
	/// <summary>
	/// Off-screen position of the lap popup: BounceIn moves from it to zero, BounceOut moves back,
	/// and OnGUI applies only its y part.
	/// </summary>
	public Vector2 hiddenOffset = new Vector2(0f, 90f);
	/// <summary>
	/// Translation ids indexed by column; ShowResults reads one per column that Master2D reports
	/// for the header, so each array needs at least that many entries.
	/// </summary>
	public string[] columnHeaderIds = new string[]{"Position", "Racer", "Time"};
	public string[] tournamentHeaderIds = new string[]{"Rank", "Racer", "Time", "Points"};
	public string[] overviewIcons = new string[]{"OVERVIEW_LEFT", "OVERVIEW_MIDDLE", "OVERVIEW_RIGHT"};

	public bool showWrongWay {
		get { return _showWrongWay; }
		set { 
			if(_showWrongWay != value) {
				_showWrongWay = value;
				enabled = anyShown;
			}
		}
	}
	/// <summary>
	/// The backing fields are public, so setting one directly skips the enabled update done by its
	/// property.
	/// </summary>
	public bool _showWrongWay = false;
	
	public bool showPopup {
		get { return _showPopup; }
		set { 
			if(_showPopup != value) {
				_showPopup = value;
				enabled = anyShown;
			}
		}
	}
	public bool _showPopup = false;
	
	public bool showResults {
		get { return _showResults; }
		set { 
			if(_showResults != value) {		
				if(value) {
					// Each change from false to true adds this race's score to the running total,
					// so showing, hiding and showing again adds it twice; the uint cast holds
					// while LevelInformation.maxScore is not negative.
					LevelLoadingScreen.score += (uint) CalculateScore();
				}
				_showResults = value;
				enabled = value;
			}
		}
	}
	
	public bool _showResults = false;
	
	public bool showTournament {
		get { return _showTournament; }
		set {
			if(_showTournament != value) {
				_showTournament = value;
				enabled = value;
			}
		}
	}
	
	public bool _showTournament;
	
	public bool showOverview {
		get { return _showOverview; }
		set {
			if(_showOverview != value) {
				_showOverview = value;
				enabled = value;
			}
		}
	}
	public bool _showOverview = false;

	/// <summary>
	/// True while any overlay, popup or lap popup is up; clearing one keeps the others drawn.
	/// </summary>
	bool anyShown {
		get { return showWrongWay || showPopup || showResults || showTournament || showOverview || popups.Count > 0 || popupAlpha > 0; }
	}

	/// <summary>
	/// Runs as a coroutine, so the car list stays empty until additively loaded scenes are ready;
	/// cars tagged Player are added before those tagged Racer.
	/// </summary>
	IEnumerator Start() {
		cars = new List<CarInterface>();
		race = GameObject.FindWithTag("Race").GetComponent<RacePhase>();
		lapClip = ManagedAudio.GetClip(lapSound);
		useGUILayout = false;

		translator = Languages.GetTranslator("results");
		controls = GameObject.FindGameObjectWithTag("Controls").GetComponent<Controls>();
		yield return AdditiveSceneLoader.WaitForLoading();
		foreach(GameObject go in GameObject.FindGameObjectsWithTag("Player")) {
			cars.Add(go.GetComponent<CarInterface>());
		}
		foreach(GameObject go in GameObject.FindGameObjectsWithTag("Racer")) {
			cars.Add(go.GetComponent<CarInterface>());
		}

		Scores.SubscribeToUnlocks(gameObject);
	}
	/// <summary>
	/// Receives unlock ids; each one becomes a new popup.
	/// </summary>
	void Unlocked(string unlocked) {
		Popup(unlocked);
	}

	/// <summary>
	/// Every popup already in the list is sent out before the new one moves in, and each stays
	/// listed until RemovePopup drops it. Each popup is its own component on this GameObject, and
	/// enabled is forced on so OnGUI draws it.
	/// </summary>
	public void Popup(string textID) {
		if(popups.Count > 0) {
			foreach(Popup existing in popups) {
				existing.MoveOut();
			}
		}
		enabled = true;
		Popup p = gameObject.AddComponent<Popup>();
		p.textID = textID;
		popups.Add(p);
		p.MoveIn();
	}
	public void RemovePopup(Popup popup) {
		popups.Remove(popup);
		// The overlay stays enabled after the last popup leaves if anything else is still shown.
		if(!anyShown) {
			enabled = false;
		}
	}
	List<Popup> popups = new List<Popup>();
	
	/// <summary>
	/// Draws only the art and table, not the buttons; OnGUI calls it only for Repaint events, and
	/// it draws nothing while the player has hidden the results.
	/// </summary>
	void ShowResults() {
		if(!internalHidden) {
			Rect rect = Master2D.Rectangle(showTournament ? tournamentArtE2D : normalArtE2D);
			string header = showTournament ? tournamentHeaderE2D : normalHeaderE2D;
			string table = showTournament ? tournamentTableE2D : normalTableE2D;
			List<RaceData> results = race.results;
			
			GUI.DrawTexture(rect, showTournament ? tournamentResult : raceResult);
			
			int columns = Master2D.GetColumnCount(header);			
			for(int i=0;i<columns;i++) {
				GUI.Label(Master2D.Rectangle(header, i, 0), translator.Translate(showTournament ? tournamentHeaderIds[i] : columnHeaderIds[i]), Master2D.Style(header, i, 0));
			}
			
			// Rows are capped by the smaller count: 8 results in a 6-row table draw 6 rows.
			// resultNumbers and the tournament standings are indexed with the same bound.
			int minRunners = Mathf.Min(results.Count, Master2D.GetRowCount(table));
			
			for(int i=0;i<minRunners;i++) {
				GUI.DrawTexture(Master2D.RectangleRow(table, i), backgroundTexture);
				GUI.Label(Master2D.Rectangle(table, 0, i), resultNumbers[i], Master2D.Style(table, 0, i));
				// In a normal race, an unfinished racer's row gets only its background and
				// position number; the tournament branch fills rows from the standings instead of
				// race.results.
				if(results[i].finished && !showTournament) {
					GUI.Label(Master2D.Rectangle(table, 1, i), results[i].icon, Master2D.Style(table, 1, i));
					GUI.Label(Master2D.Rectangle(table, 2, i), results[i].name, Master2D.Style(table, 2, i));
					Master2D.TextWithOutline(Master2D.Rectangle(table, 3, i), HUD.FormatTime(results[i].lastPass), Master2D.Style(table, 3, i), Color.black, new Vector2[]{new Vector2(2f, 2f), new Vector2(1f, -1f), new Vector2(-1f, 1f), new Vector2(-1f, -1f)});
				} else if(showTournament) {
					GUI.Label(Master2D.Rectangle(table, 1, i), Levels.standings.standings[i].icon, Master2D.Style(table, 1, i));
					GUI.Label(Master2D.Rectangle(table, 2, i), Levels.standings.standings[i].name, Master2D.Style(table, 2, i));
					Master2D.TextWithOutline(Master2D.Rectangle(table, 3, i), Levels.standings.standings[i].score.ToString(), Master2D.Style(table, 3, i), Color.black, new Vector2[]{new Vector2(2f, 2f), new Vector2(1f, -1f), new Vector2(-1f, 1f), new Vector2(-1f, -1f)});
				}
			}
			// This total already includes the current race, because the showResults setter adds it
			// before the first draw.
			if(LevelLoadingScreen.tournamentMode) {
				Master2D.Image("SCORE_AREA");
				Master2D.Image("SCORE_TITLE");
				Master2D.TextWithOutline(Master2D.Rectangle("SCORE_NUMBER"), LevelLoadingScreen.score.ToString(), scoreNumberStyle, Color.black, new Vector2[]{new Vector2(2f, 2f), new Vector2(1f, -1f), new Vector2(-1f, 1f), new Vector2(-1f, -1f)});
			}
		}
	}
	
	/// <summary>
	/// The player's time is the lastPass of the last result whose vehicle is tagged Player; with no
	/// such entry, or a time of zero or less, the score is 0. Otherwise it falls linearly from
	/// maxScore at time 0 to 0 at maxTime or later: with maxTime 120, maxScore 1000 and a time of
	/// 90, r is 0.25 and the score is 250.
	/// </summary>
	int CalculateScore() {
		List<RaceData> results = race.results;
		var playerTime = -1f;
		foreach(RaceData rd in results) {
			if(rd.vehicle.tag == "Player") {
				playerTime = rd.lastPass;
			}
		}
		if(playerTime > 0) {
			// Per level score calculated in this way
			float r = 1f - Mathf.Clamp01(playerTime / LevelInformation.maxTime);
			return Mathf.RoundToInt(Mathf.Lerp(0f, LevelInformation.maxScore, r));
		}
		
		return 0;
	}
	bool submitted = false;
	
	/// <summary>
	/// Submits the running total at most once; once submitted is set, OnGUI shows the Submitted
	/// text in place of the button. The call goes through a Highscores component added here, with
	/// Application.loadedLevel as the level.
	/// </summary>
	void SubmitScore() {
		if(submitted) return;
		
		var hs = gameObject.AddComponent<Highscores>();
		hs.SubmitScore((int)LevelLoadingScreen.score, Application.loadedLevel);
		
		submitted = true;
	}
	
	
	/// <summary>
	/// The lap popup text: the message with any formatted time appended.
	/// </summary>
	public string popupString, buttonElement;
	
	/// <summary>
	/// Shows s with no time and no sound.
	/// </summary>
	public void DoPopup(string s) {
		enabled = true;
		StartCoroutine(DoPopupImpl(s, string.Empty, false));
	}
	
	public void DoPopup(string s, float t) {
		DoPopup(s, t, true);
	}
	
	/// <summary>
	/// Appends t, formatted by HUD.FormatTime, to s.
	/// </summary>
	public void DoPopup(string s, float t, bool playSound) {
		enabled = true;
		StartCoroutine(DoPopupImpl(s, HUD.FormatTime(t), playSound));
	}
	
	/// <summary>
	/// A call made while another lap popup runs is dropped, not queued. The popupTime wait starts
	/// at the beginning of the slide-in, and popupAlpha is cleared only after the slide-out ends,
	/// so OnGUI draws the popup until then.
	/// </summary>
	IEnumerator DoPopupImpl(string s, string time, bool playSound) {
		if(popupRunning) yield break;
		popupRunning = true;
		popupString = s+time;
		if(playSound)
			lapClip.PlayOnce();
		BounceIn();
		popupAlpha = 1f;
		yield return new WaitForSeconds(popupTime);
		yield return BounceOut();
		popupAlpha = 0f;
		// Disables the overlay unless anything else is still shown.
		enabled = anyShown;
		popupRunning = false;
	}
	
	bool popupRunning = false;
	
	/// <summary>
	/// Maps progress t (0 to 1) to a fraction of the move. bounceOut first dips to -overshoot
	/// during the first bounceTime, then rises to 1. bounceIn passes 1+overshoot during the first
	/// 1-bounceTime, then settles to 1. With 0.2 and 0.333, bounceOut at t 0.1665 gives -0.1 and
	/// bounceIn at t 0.5 gives 0.9.
	/// </summary>
	public static float Bounce(float t, float overshoot, float bounceTime, BounceType type) {
		if(type == BounceType.bounceOut) {
			if(t <= bounceTime) {
				return Mathf.Lerp(0f, -overshoot, t / bounceTime);
			} else {
				return Mathf.Lerp(-overshoot, 1f, (t-bounceTime)/(1f-bounceTime));		
			}
		} else {
			if(t <= 1f-bounceTime) {
				return Mathf.Lerp(0f,1f+overshoot, t / (1f-bounceTime));
			} else {
				return Mathf.Lerp(1f + overshoot, 1f, (t-(1f-bounceTime))/(bounceTime));		
			}
		}
	}
	float popupAlpha = 0;
	ManagedClip lapClip;
	
	Vector2 bounce;
	
	/// <summary>
	/// Over 0.4 seconds the popup first moves a little further out from hiddenOffset, then slides
	/// to zero.
	/// </summary>
	Coroutine BounceIn() {
		return StartCoroutine(BounceOutImpl(hiddenOffset, Vector2.zero, 0.4f, BounceType.bounceOut));
	}
	
	/// <summary>
	/// Over 0.4 seconds the popup overshoots past hiddenOffset by a fifth of the move before
	/// settling on it.
	/// </summary>
	Coroutine BounceOut() {
		return StartCoroutine(BounceOutImpl(Vector2.zero, hiddenOffset, 0.4f, BounceType.bounceIn));
	}
	
	/// <summary>
	/// Writes the eased position into bounce each frame while the Timer runs; the last assignment
	/// lands exactly on endVector whatever the final progress was.
	/// </summary>
	IEnumerator BounceOutImpl(Vector2 startVector, Vector2 endVector, float time, BounceType type) {
		var offset = endVector - startVector;
		var t = new Timer(time);
		while(t) {
			bounce = startVector + Bounce(t.progress, 0.2f, 0.333f, type) * offset;
			yield return null;
		}
		bounce = endVector;
	}
	
	Translator translator;
	List<CarInterface> cars;
	Controls controls;
	
	/// <summary>
	/// Drawing happens only in Repaint events, while the buttons below are called for every event
	/// type. Nothing is drawn while the highscore scene is open.
	/// </summary>
	void OnGUI() {
		if(showHighscores) return;
		
		if(Event.current.type == EventType.Repaint) {
			if(showResults || showTournament) {
				ShowResults();
			}
			if(showOverview) {
				controls.ShowControls(true);
			}
			if(popups.Count > 0) {
				foreach(Popup p in popups) {
					// Every popup is drawn at the same SMIRK_POPUP place, with its own alpha and
					// vertical bounce; GUI.color is reset after each so later elements draw
					// opaque.
					GUI.color = new Color(1f,1f,1f,p.alpha);
					Rect r = Master2D.Rectangle("SMIRK_POPUP");
					r.y += p.bounce.y;
					Master2D.TextWithOutline(r, p.text, popupStyle, Color.black, new Vector2[]{Vector2.one});
					GUI.color = Color.white;
				}
			}
			if(popupAlpha > 0) {
				GUI.color = new Color(1f,1f,1f,popupAlpha);
				Rect r2 = Master2D.Rectangle("LAP_POPUP");
				r2.y += bounce.y;
				GUI.Label(r2, popupString, lapPopupStyle);
				GUI.color = Color.white;
			}
			// The warning is hidden under the results and the overview, and the respawn hint
			// pulses between alpha 0.5 and 0.9.
			if(!showResults && !showOverview && showWrongWay) {
				Master2D.Image("WRONGWAY");
				GUI.color = new Color(1f,1f,1f,0.5f + Mathf.PingPong(Time.time, 0.4f));
				Master2D.Image("PRESS_R_TO_RESPAWN");
				GUI.color = Color.white;
			}
		}

		// While the results are hidden, only Unhide appears. The tournament branch is checked
		// before the results branch, and its centre button depends on tournamentFinished.
		if((showTournament || showResults) && internalHidden) {
			if(ButtonManager.Button("UNHIDE_BUTTON", new GUIContent(translator.Translate("Unhide")), 11)) {
				internalHidden = false;
			}
		} else if(showTournament) {
			if(ButtonManager.Button("HIDE_BUTTON", new GUIContent(translator.Translate("Hide")), 11)) {
				internalHidden = true;
			}
			if(LevelLoadingScreen.tournamentFinished) {
				if(ButtonManager.Button("CENTER_BUTTON", new GUIContent(translator.Translate("TournamentVictory")), 15)) {
					StartCoroutine("FadeOutAndLoad", "_TournamentResult");
				}
			} else {
				if(ButtonManager.Button("CENTER_BUTTON", new GUIContent(translator.Translate("Next")), 15)) {
					StartCoroutine("FadeOutAndLoad", "_LevelLoadingScreen");
				}
			}
		} else if(showResults) {
			if(ButtonManager.Button("HIDE_BUTTON", new GUIContent(translator.Translate("Hide")), 11)) {
				internalHidden = true;
			}
			if(!LevelLoadingScreen.tournamentMode) {
				if(ButtonManager.Button("CENTER_BUTTON", new GUIContent(translator.Translate("Menu")), 15)) {
					StartCoroutine("FadeOutAndLoad", "_TrackSelectionScreen");
				}
			} else {
				if(ButtonManager.Button("MENU_BUTTON", new GUIContent(translator.Translate("ToTournament")), 15)) {
					// showResults stays true, so from the next event the tournament branch above
					// takes over the buttons and ShowResults switches to the tournament art.
					showTournament = true;
				}
				if(LevelLoadingScreen.tournamentFinished) {
					if(ButtonManager.Button("REPLAY_BUTTON", new GUIContent(translator.Translate("TournamentVictory")), 15)) {
						StartCoroutine("FadeOutAndLoad", "_TournamentResult");
					}
				} else {
					if(ButtonManager.Button("REPLAY_BUTTON", new GUIContent(translator.Translate("Next")), 15)) {
						StartCoroutine("FadeOutAndLoad", "_LevelLoadingScreen");
					}
				}
			
			}
		}
		
		// Highscore and submit buttons appear only after a finished tournament, with the results
		// shown and not hidden.
		if(showResults && LevelLoadingScreen.tournamentMode && !internalHidden && LevelLoadingScreen.tournamentFinished) {
			if(ButtonManager.Button("HIGHSCORES_BUTTON", new GUIContent(translator.Translate("Highscore")), 13)) {
				StartCoroutine("ShowHighscores");
			}
			if(submitted) {
				Master2D.TextWithDropShadow("SCORE_TEXT", translator.Translate("Submitted"), submittedText, Color.black, Vector2.one);
			} else if(ButtonManager.Button("SCORE_BUTTON", new GUIContent(translator.Translate("Submit")), 13)) {
				SubmitScore();
			}
		}
		if(showPopup) {
			Master2D.Image("POPUP_AREA");
			Master2D.TextWithOutline(Master2D.Rectangle("POPUP_AREA_TEXT"), translator.Translate("Quit?"), popupQueryStyle, Color.black, new Vector2[]{new Vector2(2f, 2f), new Vector2(1f, -1f), new Vector2(-1f, 1f), new Vector2(-1f, -1f)});
			if(ButtonManager.Button("BUTTON_LEFT", new GUIContent(translator.Translate("Yes")), 15)) {
				StartCoroutine("FadeOutAndLoad", "_TrackSelectionScreen");
			}
			if(ButtonManager.Button("BUTTON_RIGHT", new GUIContent(translator.Translate("No")), 15)) {
				// The quit query is closed through the HUD component's SetPopupQuery.
				GetComponent<HUD>().SetPopupQuery(false);
			}
		}
	}
	
	bool showHighscores = false;
	
	/// <summary>
	/// loadBack is cleared so Back in the highscore scene ends the wait instead of loading a scene.
	/// While the scene is open, every camera except its own is disabled and OnGUI draws nothing;
	/// afterwards each camera captured in cams is enabled again.
	/// </summary>
	IEnumerator ShowHighscores() {
		HighscoreInterface.loadBack = null;
		yield return Utils.LoadSceneAdditive("_Highscores");
		HighscoreInterface hf = GameObject.FindWithTag("Highscores").GetComponent<HighscoreInterface>();
		Camera hicam = hf.GetComponentInChildren<Camera>();
		showHighscores = true;
		Camera[] cams = Camera.allCameras;
		foreach(Camera c in cams) {
			if(c != hicam) {
				c.enabled = false;
			}
		}
		yield return hf.WaitForComplete();
		foreach(Camera c in cams) {
			c.enabled = true;
		}
		showHighscores = false;
	}
	
	/// <summary>
	/// Set by Hide and cleared by Unhide; while true, ShowResults draws nothing.
	/// </summary>
	bool internalHidden;
	
	RacePhase race;
	/// <summary>
	/// The scene loads only after the half-second fade has finished.
	/// </summary>
	IEnumerator FadeOutAndLoad(string levelName) {
		yield return Fader.FadeOut(0.5f);
		Utils.LoadScene(levelName);
	}
}
