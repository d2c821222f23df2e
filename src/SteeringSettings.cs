using UnityEngine;

/// <summary>
/// Steering tuning: which axles steer, and the wheel angle easing from maxSteeringAngle at rest to
/// minSteeringAngle at highSpeed.
/// </summary>
[System.Serializable]
public class SteeringSettings
{
	public bool frontWheelSteering = true;
	public bool rearWheelSteering = false;
	
	public float maxSteeringAngle = 35.0f;
	public float minSteeringAngle = 10.0f;
	
	//ground speed at which the angle reaches minSteeringAngle
	public float highSpeed = 30.0f;
	
	//how fast the steering input follows the driver, per second
	public float steeringDamp = 8.0f;
}
