using UnityEngine;

public static class GameSettings
{
	// Order matters: HUD.audioTextures is indexed by it, ToggleAudio steps through it.
	public enum AudioMode
	{
		all,
		effectsOnly,
		mute,
	}

	private const string audioKey = "audioMode";

	public static AudioMode audioMode = AudioMode.all;

	// Gravity of a race; the menus set zero.
	public static Vector3 gravity = new Vector3(0f, -20f, 0f);

	public static void Load()
	{
		audioMode = (AudioMode)(PlayerPrefs.GetInt(audioKey, 0) % 3);
		Apply();
	}

	public static void ToggleAudio()
	{
		audioMode = (AudioMode)(((int)audioMode + 1) % 3);
		PlayerPrefs.SetInt(audioKey, (int)audioMode);
		Apply();
	}

	// Mute silences everything; effectsOnly is applied by MenuMusic, which reads audioMode.
	static void Apply()
	{
		AudioListener.volume = audioMode == AudioMode.mute ? 0f : 1f;
	}
}
