using UnityEngine;

// Which axle a wheel sits on.
public enum WheelLocation
{
	front,
	rear
}
