using UnityEngine;

// A set of one clip: what ManagedAudio.GetClip gives.
public class ManagedClip : ManagedAudioSet
{
	public ManagedClip(string id, AudioClip clip, float volume, ManagedAudioChannel channel)
	{
		this.id = id;
		clips.Add(clip);
		this.volume = volume;
		this.channel = channel;
	}
}
