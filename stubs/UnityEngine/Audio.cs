// Stand-in for Unity 3's audio: sources keep their clip, volume, pitch and play position; no sound is made.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;

		// Host side: the clip an imported sound file would give.
		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public float time; // play position in the clip, seconds
		bool playing;
		bool paused;
		List<float> oneShots = new List<float>(); // clip seconds left of each one-shot

		public bool isPlaying
		{
			get { return playing || oneShots.Count > 0; }
		}

		// Restarts the clip, or resumes it after Pause (Unity 3 has no UnPause).
		public void Play()
		{
			if (clip == null)
				return;
			if (!paused)
				time = 0f;
			playing = true;
			paused = false;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			time = 0f;
			oneShots.Clear();
		}

		public void Pause()
		{
			if (playing)
			{
				playing = false;
				paused = true;
			}
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip != null)
				oneShots.Add(clip.length);
		}

		// As Unity, a disabled source stops.
		internal override void Toggled()
		{
			if (!enabled)
				Stop();
		}

		// dt is in clip seconds: pitch 2 plays a clip in half the time.
		void Step(float dt)
		{
			for (int i = oneShots.Count - 1; i >= 0; i--)
			{
				oneShots[i] -= dt;
				if (oneShots[i] <= 0f)
					oneShots.RemoveAt(i);
			}
			if (!playing)
				return;
			time += dt;
			if (clip == null || clip.length <= 0f || (time >= clip.length && !loop))
			{
				playing = false;
				time = 0f;
			}
			else if (time >= clip.length)
				time %= clip.length;
		}

		internal static void StepAll(float dt)
		{
			if (AudioListener.pause)
				return;
			foreach (AudioSource s in Host.Live<AudioSource>())
				if (s.enabled)
					s.Step(dt * Mathf.Abs(s.pitch));
		}
	}
}
