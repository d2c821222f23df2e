using UnityEngine;
using System.Collections;

// The menu music: one instance plays on through the menu scenes (a later scene's copy removes
// itself); silent in the effectsOnly audio mode.
public class MenuMusic : MonoBehaviour
{
	public string clipID = "music";

	private static MenuMusic current;
	private ManagedClip clip;
	private AudioSource source;
	private float fade = 1f;

	void Awake()
	{
		if (current != null && current != this)
		{
			Destroy(gameObject);
			return;
		}
		current = this;
		DontDestroyOnLoad(gameObject);
		clip = ManagedAudio.GetClip(clipID);
		source = clip.PlayLooping(gameObject);
		Update();
	}

	void Update()
	{
		if (source == null)
			return;
		bool muted = GameSettings.audioMode == GameSettings.AudioMode.effectsOnly;
		source.volume = muted ? 0f : clip.volume * clip.channel.volume * fade;
	}

	// Fades the music out and removes it; with no music, done at once.
	public static Coroutine FadeOut(float seconds)
	{
		if (current == null)
			return null;
		return current.StartCoroutine(current.FadeOutImpl(seconds));
	}

	IEnumerator FadeOutImpl(float seconds)
	{
		Timer t = new Timer(seconds, true);
		while (t)
		{
			fade = 1f - t.progress;
			yield return null;
		}
		fade = 0f;
		Update();
		if (current == this)
			current = null;
		Destroy(gameObject);
	}
}
