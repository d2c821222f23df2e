using UnityEngine;

// Measures a span of seconds from its creation, on scaled time or (realTime) on real time so it
// also runs while the game is paused. True while running: `while (t) { ... }`.
public class Timer
{
	private float start;
	private float duration;
	private bool realTime;

	public Timer(float seconds) : this(seconds, false)
	{
	}

	public Timer(float seconds, bool realTime)
	{
		this.realTime = realTime;
		duration = seconds;
		start = now;
	}

	private float now
	{
		get { return realTime ? Time.realtimeSinceStartup : Time.time; }
	}

	// Seconds since the timer was made; keeps counting after it expired.
	public float time
	{
		get { return now - start; }
	}

	public float remaining
	{
		get { return Mathf.Max(0f, duration - time); }
	}

	// 0 at the start, 1 once expired; a zero-length timer is done at once.
	public float progress
	{
		get { return duration <= 0f ? 1f : Mathf.Clamp01(time / duration); }
	}

	public bool expired
	{
		get { return time >= duration; }
	}

	public static implicit operator bool(Timer t)
	{
		return t != null && !t.expired;
	}
}
