/*
 * Draws a scrolling highscore table with immediate-mode GUI, reading rows from a linked Highscores
 * component, with arrow buttons and a draggable scroll thumb. Start stretches the background plane
 * to the cameras under this root and subscribes to resolution updates, so the stretch is redone
 * after each change. Callers that load the scene additively wait on WaitForComplete.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Scrollable highscore table loaded additively; Back either loads loadBack or lets WaitForComplete
/// end, which then destroys its own root.
/// </summary>
public class HighscoreInterface : MonoBehaviour {
	public Highscores highscores;
	Vector2 scroll;
	Vector2 scrollPos = Vector2.zero;
	public Texture2D evenBG;
	public Texture2D oddBG;
	public float pixelsPerSecond = 200;
	public GUIStyle tableEntry;
	public GUIStyle midEntry;
	public GUIStyle headerLeft;
	public GUIStyle headerMiddle;
	public GUIStyle headerRight;
	public GUIStyle button;
	/// <summary>
	/// Private and never assigned, so the rows always start at the first result.
	/// </summary>
	int currentRank;

	System.Collections.Generic.List<Highscores.Result> results {
		get { return highscores.results; }
	}

	Translator translator;
	/// <summary>
	/// Fills rows past the data; its name is null, so all its screen strings are empty and those
	/// rows show only their backgrounds.
	/// </summary>
	Highscores.Result dummy;
	void Start() {
		useGUILayout = false;
		dummy = new Highscores.Result();
		translator = Languages.GetTranslator("highscores");
		OnResolutionChanged();
		Master2D.SubscribeToResolutionUpdates(this);
	}
	/// <summary>
	/// Only cameras whose root is this object's root are used, so cameras from other loaded scenes
	/// leave the background alone.
	/// </summary>
	void OnResolutionChanged() {
		foreach(Camera c in Camera.allCameras) {
			if(c.transform.root == transform.root) {
				CarSelectionScreen.StretchPlaneToCamera(background, c);
			}
		}
	}
	
	public Transform background;
	
	Texture2D GetTexture(int i) { 
		return i % 2 == 0 ? evenBG : oddBG;
	}
	bool dragging;
	
	bool completed;
	
	void OnGUI() {
		Master2D.Image("LEADERBOARD_HSC");
		int rows = Master2D.GetRowCount("TABLE");		
		
		Rect r = Master2D.Rectangle("HEADER", 0, 0);
		Master2D.TextWithDropShadow(r, translator.Translate("rank"), headerLeft, Color.black, Vector2.one);
		r = Master2D.Rectangle("HEADER", 1, 0);
		Master2D.TextWithDropShadow(r, translator.Translate("name"), headerMiddle, Color.black, Vector2.one);
		r = Master2D.Rectangle("HEADER", 2, 0);
		Master2D.TextWithDropShadow(r, translator.Translate("score"), headerRight, Color.black, Vector2.one);
		
		Rect mainRect = Master2D.Rectangle("TABLE");
		
		Rect scrollView = mainRect;
		
		Rect thumb = Master2D.Rectangle("SCROLLTHUMB");
		
		// The content height is the table height scaled by entries over visible rows: 250 results
		// in a 10-row table give 25 times the table height. With no results, the table pads to 100
		// blank rows.
		float scrollfrac = (float) (results.Count==0?100:results.Count)/rows;
		float scrollBarDiv = (Master2D.Rectangle("SCROLLBAR").height - thumb.height);		
		scrollView.height *= scrollfrac;		
		GUI.BeginScrollView(mainRect, scrollPos, scrollView, GUIStyle.none, GUIStyle.none);
		Rect r1 = Master2D.Rectangle("TABLE", 0, 0);
		Rect r2 = Master2D.Rectangle("TABLE", 1, 0);
		Rect r3 = Master2D.Rectangle("TABLE", 2, 0);
		// Row spacing, taken from the gap between the first two table rows; each row's three cells
		// move down by it.
		float inc = Master2D.Rectangle("TABLE", 0, 1).y - r1.y;
		for(int i=0;i<(results.Count==0?100:results.Count);i++) {
			Highscores.Result s = results.Count>currentRank+i ? results[currentRank+i] : dummy;
			GUI.DrawTexture(r1, GetTexture(i));
			Master2D.TextWithDropShadow(r1, s.screenRank, tableEntry, Color.white, new Vector2(-2f, -2f));
			GUI.DrawTexture(r2, GetTexture(i));
			Master2D.TextWithDropShadow(r2, s.screenName, midEntry, Color.white, new Vector2(-2f, -2f));
			GUI.DrawTexture(r3, GetTexture(i));
			Master2D.TextWithDropShadow(r3, s.screenScore, tableEntry, Color.white, new Vector2(-2f, -2f));
			r1.y += inc;
			r2.y += inc;
			r3.y += inc;
		}
		GUI.EndScrollView();
		
		Master2D.Image("SCROLLBG");
		Master2D.Image("SCROLLBAR");
		// Holding an arrow scrolls pixelsPerSecond per second, since the step is scaled by
		// deltaTime.
		if(Master2D.RepeatButton("DOWN_BUTTON", 1.2f, 0.1f)) {
			scrollPos += new Vector2(0, pixelsPerSecond * Time.deltaTime);
		}
		if(Master2D.RepeatButton("UP_BUTTON", 1.2f, 0.1f)) {
			scrollPos -= new Vector2(0, pixelsPerSecond * Time.deltaTime);
		}
		// A press on the scrollbar starts a drag, and a release anywhere ends it. While dragging,
		// the thumb centre follows the mouse, mapped from the bar's free travel onto the content
		// height.
		if(Event.current.type == EventType.MouseDown) {
			if(Master2D.Rectangle("SCROLLBAR").Contains(Event.current.mousePosition)) {
				dragging = true;
			}
		}
		if(Event.current.type == EventType.MouseDown || Event.current.type == EventType.MouseDrag) {
			if(dragging) { 
				scrollPos.y = ((Event.current.mousePosition.y - Master2D.Rectangle("SCROLLBAR").y - thumb.height * 0.5f) / scrollBarDiv) * scrollView.height;
			}
		}
		
		if(Event.current.type == EventType.MouseUp) {
			dragging = false;
		}
		
		// The thumb moves down the bar's free travel in proportion to scrollPos over the content
		// height.
		thumb.y += scrollBarDiv * (scrollPos.y / scrollView.height);
		if(thumb.Contains(Event.current.mousePosition)) {
			// Hovering enlarges the thumb by a fifth around its centre; GUI.matrix is reset right
			// after the draw so the scaling does not reach the back button.
			GUIUtility.ScaleAroundPivot(new Vector2(1.2f, 1.2f), thumb.Center());
		}
		GUI.DrawTexture(thumb, Master2D.Content("SCROLLTHUMB").image);
		GUI.matrix = Matrix4x4.identity;
		
		// Clamped on every event, so arrows and drags cannot leave the 0 to content-height range.
		scrollPos.y = Mathf.Clamp(scrollPos.y, 0, scrollView.height);

		if(ButtonManager.Button("BACK_BTN", new GUIContent(translator.Translate("back")), true)) {
			if(loadBack != null) {
				Utils.LoadScene(loadBack);
			} else {
				completed = true;
			}
		}
	}
	
	/// <summary>
	/// Static, so every instance shares it. When it is null, Back only sets completed, which ends
	/// WaitForComplete.
	/// </summary>
	public static string loadBack = null;
	
	public Coroutine WaitForComplete() {
		return StartCoroutine("WaitForCompleteImpl");
	}
	
	IEnumerator WaitForCompleteImpl() {
		while(!completed) {
			yield return null;
		}
		// The root goes only after the wait has seen completed: the wait runs on this object, and
		// its caller would never resume if it were stopped first.
		Destroy(transform.root.gameObject);
	}
}
