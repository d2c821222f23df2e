using UnityEngine;
using System.Collections.Generic;

// Sounds played as one: each play picks one of the clips at random.
public class ManagedAudioSet
{
	public string id;
	public List<AudioClip> clips = new List<AudioClip>();
	public float volume = 1f;
	public ManagedAudioChannel channel;

	// Plain (2D) sound, on the persistent audio object so it survives a scene load.
	public AudioSource PlayOnce()
	{
		return PlayOnce(ManagedAudio.audioObject);
	}

	// On the object, so it follows it; the source is removed when the sound ends.
	public AudioSource PlayOnce(GameObject go)
	{
		AudioSource source = Play(go, false);
		Object.Destroy(source, source.clip.length);
		return source;
	}

	// At a point, on a temporary object removed when the sound ends.
	public AudioSource PlayOnce(Vector3 position)
	{
		GameObject go = new GameObject("Sound " + id);
		go.transform.position = position;
		AudioSource source = Play(go, false);
		Object.Destroy(go, source.clip.length);
		return source;
	}

	// Loops on the object until CleanUp.
	public AudioSource PlayLooping(GameObject go)
	{
		return Play(go, true);
	}

	public void CleanUp(AudioSource source)
	{
		if (source == null)
			return;
		source.Stop();
		Object.Destroy(source);
	}

	AudioSource Play(GameObject go, bool loop)
	{
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = Utils.PickRandom(clips);
		source.volume = volume * channel.volume;
		source.loop = loop;
		source.Play();
		return source;
	}
}
