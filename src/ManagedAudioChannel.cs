using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// A group of sounds sharing a volume (effects, interface, music); see Resources/sounds.txt.
public class ManagedAudioChannel
{
	public string name;
	public float volume = 1f;

	// The newest fade of a source wins; older ones stop.
	private static Dictionary<AudioSource, int> fades = new Dictionary<AudioSource, int>();
	private static int fadeNumber = 0;

	public ManagedAudioChannel(string name, float volume)
	{
		this.name = name;
		this.volume = volume;
	}

	// Fades the source to volume (times the set's and the channel's volume); yieldable.
	public Coroutine FadeSingleSource(ManagedAudioSet set, AudioSource source, float volume, float seconds)
	{
		float target = volume * set.volume * this.volume;
		fades[source] = ++fadeNumber;
		if (seconds <= 0f)
		{
			source.volume = target;
			fades.Remove(source);
			return null;
		}
		return Utils.Run(Fade(source, target, seconds, fadeNumber));
	}

	IEnumerator Fade(AudioSource source, float target, float seconds, int number)
	{
		float from = source.volume;
		Timer t = new Timer(seconds);
		while (t && Current(source, number))
		{
			source.volume = Mathf.Lerp(from, target, t.progress);
			yield return null;
		}
		if (Current(source, number))
			source.volume = target;
		if (source == null || Current(source, number))
			fades.Remove(source);
	}

	static bool Current(AudioSource source, int number)
	{
		int n;
		return source != null && fades.TryGetValue(source, out n) && n == number;
	}
}
