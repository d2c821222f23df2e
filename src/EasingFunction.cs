using UnityEngine;

/// <summary>
/// A curve from 0 to 1 over t in 0..1, shared through static instances.
/// </summary>
public class EasingFunction
{
	// Slow start, slow end (smoothstep): Ease(0.5) is 0.5.
	public static readonly EasingFunction easeInOut = new EasingFunction(t => t * t * (3.0f - 2.0f * t));

	private System.Func<float, float> curve;

	private EasingFunction(System.Func<float, float> curve)
	{
		this.curve = curve;
	}

	/// <summary>
	/// t is clamped to 0..1.
	/// </summary>
	public float Ease(float t)
	{
		return curve(Mathf.Clamp01(t));
	}
}
