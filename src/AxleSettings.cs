/*
 * Front and rear wheel tuning; GetSettingsForAxle returns frontAxle for WheelLocation.front and
 * rearAxle for every other location.
 */
using UnityEngine;

/// <summary>
/// Wheel tuning per axle.
/// </summary>
[System.Serializable]
public class AxleSettings
{
	public WheelSettings frontAxle = new WheelSettings();
	public WheelSettings rearAxle = new WheelSettings();
	
	public WheelSettings GetSettingsForAxle(WheelLocation location)
	{
		return location == WheelLocation.front ? frontAxle : rearAxle;
	}
}
