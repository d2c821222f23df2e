using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

// The game's sounds by id, from Resources/sounds.txt: "channel NAME VOLUME" lines name the
// channels, then one "ID CHANNEL VOLUME" line a sound, its clip being Resources/Sounds/ID.
public static class ManagedAudio
{
	private static Dictionary<string, ManagedClip> clips;
	private static GameObject _audioObject;

	// Carries the plain (2D) sounds; kept across scenes.
	public static GameObject audioObject
	{
		get
		{
			if (_audioObject == null)
			{
				_audioObject = new GameObject("Audio");
				Object.DontDestroyOnLoad(_audioObject);
			}
			return _audioObject;
		}
	}

	public static bool HasClip(string id)
	{
		Load();
		return clips.ContainsKey(id);
	}

	public static ManagedClip GetClip(string id)
	{
		Load();
		ManagedClip clip;
		if (!clips.TryGetValue(id, out clip))
			Debug.LogWarning("Unknown sound " + id);
		return clip;
	}

	static void Load()
	{
		if (clips != null)
			return;
		clips = new Dictionary<string, ManagedClip>();
		Dictionary<string, ManagedAudioChannel> channels = new Dictionary<string, ManagedAudioChannel>();
		TextAsset asset = (TextAsset)Resources.Load("sounds");
		foreach (string line in asset.text.Split('\n'))
		{
			string[] parts = line.Trim().Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0 || parts[0].StartsWith("#"))
				continue;
			float volume = float.Parse(parts[2], CultureInfo.InvariantCulture);
			if (parts[0] == "channel")
			{
				channels[parts[1]] = new ManagedAudioChannel(parts[1], volume);
				continue;
			}
			AudioClip clip = (AudioClip)Resources.Load("Sounds/" + parts[0], typeof(AudioClip));
			clips[parts[0]] = new ManagedClip(parts[0], clip, volume, channels[parts[1]]);
		}
	}
}
