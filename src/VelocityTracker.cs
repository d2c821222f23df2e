using UnityEngine;

/// <summary>
/// Measures a transform's velocity from how far it moved since the last sample, whatever moves
/// it (physics, a ride, a respawn).
/// </summary>
public class VelocityTracker
{
	private Transform target;
	private Vector3 lastPosition;
	private float lastTime;
	private Vector3 _velocity = Vector3.zero;

	public VelocityTracker(Transform target)
	{
		this.target = target;
		lastPosition = target.position;
		lastTime = Time.time;
	}

	/// <summary>
	/// Samples when time has passed since the last sample; reads within one frame agree.
	/// </summary>
	public Vector3 velocity
	{
		get
		{
			float dt = Time.time - lastTime;
			if (dt > 0.0f)
			{
				Vector3 position = target.position;
				_velocity = (position - lastPosition) / dt;
				lastPosition = position;
				lastTime = Time.time;
			}
			return _velocity;
		}
	}
}
