/*
 * Shows a translated message on the HUD that bounces in, stays for two seconds, then bounces out
 * while fading. After that it removes itself from the HUD and destroys its component. bounce and
 * alpha are only state; the HUD reads them to place and tint the popup.
 */
using UnityEngine;
using System.Collections;

public class Popup : MonoBehaviour
{
	private string _text = string.Empty;

	private string _textID;
	public string text {
		get { return _text; }
	}

	public string textID {
		get { return _textID; }
		// Setting the ID translates it right away and fetches the translator if Start has not run
		// yet.
		set { 
			_textID = value; 
			if (translator == null) {
				translator = Languages.GetTranslator("popups");
			}
			_text = translator.Translate(value);
		}
	}

	public Vector2 bounce;
	public float alpha;
	bool movingOut;
	private Translator translator;
	private HUDGUI gui;
	private Vector2 hiddenOffset = new Vector2(0, 200);

	// Use this for initialization
	void Start () {
		gui = GameObject.FindWithTag("HUD").GetComponent<HUDGUI>();
		translator = Languages.GetTranslator("popups");
		ManagedAudio.GetClip("popup").PlayOnce();
	}

	IEnumerator DoPopupImpl() {
		BounceIn();
		alpha = 1;
		yield return new WaitForSeconds(2);
		MoveOut();
	}

	public void MoveIn() {
		StartCoroutine("DoPopupImpl");
	}
	
	/// <summary>
	/// Repeat calls are ignored. Stopping all coroutines cancels DoPopupImpl's pending wait, so an
	/// early dismissal does not trigger a second MoveOut.
	/// </summary>
	public void MoveOut() {
		if (movingOut) return;
		StopAllCoroutines();
		StartCoroutine("MoveOutImpl");
	}
	IEnumerator MoveOutImpl() {
		movingOut = true;
		yield return BounceOut();
		gui.RemovePopup(this);
		Destroy(this);
	}
	
	/// <summary>
	/// Maps progress t from 0 to 1 onto a curve with overshoot. With overshoot 0.2 and bounceTime
	/// 0.333, bounceOut first moves back to -0.2 by t = 0.333 and then rises to 1. The other type
	/// rises to 1.2 by t = 0.667 and then settles at 1.
	/// </summary>
	public float Bounce(float t, float overshoot, float bounceTime, BounceType type) {
		if (type == BounceType.bounceOut) {
			if (t <= bounceTime) {
				return Mathf.Lerp(0, -overshoot, t / bounceTime);
			}else{
				return Mathf.Lerp(-overshoot, 1, (t - bounceTime)  / (1 - bounceTime));
			}
		}else{
			if (t <= (1 - bounceTime)) {
				return Mathf.Lerp(0, 1 + overshoot, t / (1 - bounceTime));
			}else{
				return Mathf.Lerp(1 + overshoot, 1, (t - 1 + bounceTime)  / (bounceTime));
			}
		}
	}
	
	Coroutine BounceIn() {
		// The popup slides from 200 units below into place, dipping slightly below its start
		// first.
		return StartCoroutine(BounceOutImpl(hiddenOffset, Vector2.zero, 0.4f, BounceType.bounceOut, false));
	}
	
	Coroutine BounceOut() {
		movingOut = true;
		// On the way out it overshoots 20% past the hidden offset before settling there, while
		// alpha falls from 1 to 0.
		return StartCoroutine(BounceOutImpl(Vector2.zero, hiddenOffset, 0.4f, BounceType.bounceIn, true));
	}
	
	IEnumerator BounceOutImpl(Vector2 startVector, Vector2 endVector, float time, BounceType type, bool fadeOut)
	{
		Vector2 offset = endVector - startVector;
		Timer t = new Timer(time);
		while (t) {
			bounce = startVector + Bounce(t.progress, 0.2f, 0.333f, type) * offset;
			alpha = fadeOut ? 1 - t.progress : t.progress;
			yield return null;
		}
		// The end position is set exactly, since the last frame's progress may stop short of 1.
		bounce = endVector;
	}
}
