// Stand-in for Unity 3's Animation: named states whose time, weight and playing flag advance each frame; nothing is posed.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		public string name;
		public float length;
		public float time;
		public float speed = 1f;
		public float weight;
		public bool enabled;
		public WrapMode wrapMode;
		internal float target; // weight being faded to
		internal float rate; // weight change per second; 0 when not fading
		internal bool stopAtZero; // faded out by a CrossFade: stops on reaching 0

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		// As Unity, stopping rewinds.
		internal void Stop()
		{
			enabled = false;
			time = 0f;
			rate = 0f;
		}

		internal void Fade(float to, float seconds, bool stop)
		{
			target = to;
			stopAtZero = stop;
			rate = seconds > 0f ? Mathf.Abs(to - weight) / seconds : 0f;
			if (rate == 0f)
			{
				weight = to;
				if (stop && to == 0f)
					Stop();
			}
		}

		internal void Step(float dt)
		{
			if (!enabled)
				return;
			time += dt * speed;
			if (rate > 0f)
			{
				weight = Mathf.MoveTowards(weight, target, rate * dt);
				if (weight == target)
				{
					rate = 0f;
					if (stopAtZero && target == 0f)
					{
						Stop();
						return;
					}
				}
			}
			if (wrapMode == WrapMode.ClampForever)
				time = Mathf.Clamp(time, 0f, length);
			else if (wrapMode != WrapMode.Loop && wrapMode != WrapMode.PingPong && (time >= length || time < 0f))
				Stop();
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		List<AnimationState> states = new List<AnimationState>();

		public AnimationState this[string name]
		{
			get { return states.Find(s => s.name == name); }
		}

		// Host side: what the editor's clips would give, a named state of that length.
		public AnimationState AddState(string name, float length)
		{
			states.RemoveAll(s => s.name == name);
			AnimationState state = new AnimationState();
			state.name = name;
			state.length = length;
			states.Add(state);
			return state;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AddState(newName, clip.length).wrapMode = clip.wrapMode;
		}

		public bool isPlaying
		{
			get { return states.Exists(s => s.enabled); }
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		public bool Play()
		{
			return clip != null && Play(clip.name);
		}

		// Stops every other state, as Unity's default PlayMode.
		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null)
				return false;
			foreach (AnimationState other in states)
				if (other != s)
					other.Stop();
			s.enabled = true;
			s.Fade(1f, 0f, false);
			return true;
		}

		public void CrossFade(string name, float fadeLength = 0.3f)
		{
			AnimationState s = this[name];
			if (s == null)
				return;
			foreach (AnimationState other in states)
				if (other != s && other.enabled)
					other.Fade(0f, fadeLength, true);
			Begin(s);
			s.Fade(1f, fadeLength, false);
		}

		// Other states are left as they are.
		public void Blend(string name, float targetWeight = 1f, float fadeLength = 0.3f)
		{
			AnimationState s = this[name];
			if (s == null)
				return;
			Begin(s);
			s.Fade(targetWeight, fadeLength, false);
		}

		// A state that was not playing fades in from weight 0.
		void Begin(AnimationState s)
		{
			if (!s.enabled)
				s.weight = 0f;
			s.enabled = true;
		}

		public void Stop()
		{
			foreach (AnimationState s in states)
				s.Stop();
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null)
				s.Stop();
		}

		public IEnumerator GetEnumerator()
		{
			return states.GetEnumerator();
		}

		internal static void StepAll(float dt)
		{
			foreach (Animation a in Host.Live<Animation>())
				if (a.enabled)
					foreach (AnimationState s in a.states)
						s.Step(dt);
		}
	}
}
