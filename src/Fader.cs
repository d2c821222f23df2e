using UnityEngine;
using System.Collections;

// A black screen over everything, faded in and out on real time. Made on first use and kept
// across scenes; after a scene load it fades back in on its own.
public class Fader : MonoBehaviour
{
	public float fadeInAfterLoad = 0.5f;

	private static Fader instance;
	private float alpha = 0f;
	private int fadeNumber = 0;
	private Texture2D black;

	static Fader Get()
	{
		if (instance == null)
		{
			GameObject go = new GameObject("Fader");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<Fader>();
			instance.black = (Texture2D)Resources.Load("Textures/black", typeof(Texture2D));
		}
		return instance;
	}

	// To black; yield on it to wait until black.
	public static Coroutine FadeOut(float seconds)
	{
		return Get().FadeTo(1f, seconds);
	}

	public static Coroutine FadeIn(float seconds)
	{
		return Get().FadeTo(0f, seconds);
	}

	public static void Maxxed()
	{
		Fader f = Get();
		f.fadeNumber++;
		f.alpha = 1f;
	}

	public static void Clear()
	{
		Fader f = Get();
		f.fadeNumber++;
		f.alpha = 0f;
	}

	Coroutine FadeTo(float to, float seconds)
	{
		return StartCoroutine(Fade(to, seconds));
	}

	// A newer fade (or Maxxed/Clear) takes over; the older one ends at once.
	IEnumerator Fade(float to, float seconds)
	{
		int number = ++fadeNumber;
		float from = alpha;
		Timer t = new Timer(seconds, true);
		while (t && number == fadeNumber)
		{
			alpha = Mathf.Lerp(from, to, t.progress);
			yield return null;
		}
		if (number == fadeNumber)
			alpha = to;
	}

	void OnLevelWasLoaded(int level)
	{
		if (alpha > 0f)
			FadeTo(0f, fadeInAfterLoad);
	}

	void OnGUI()
	{
		GUI.depth = -1000;
		if (alpha <= 0f || Event.current.type != EventType.Repaint)
			return;
		Color color = GUI.color;
		GUI.color = new Color(1f, 1f, 1f, alpha);
		GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), black);
		GUI.color = color;
	}
}
