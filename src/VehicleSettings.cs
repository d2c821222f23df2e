/*
 * Groups the tuning for one control type: three engine profiles plus steering and per-axle wheel
 * settings, each field starting as a new default instance.
 */
using UnityEngine;

[System.Serializable]
public class VehicleSettings
{
	public EngineSettings engineSettings = new EngineSettings();
	public EngineSettings boostSettings = new EngineSettings();
	public EngineSettings bulletSettings = new EngineSettings();
	
	public SteeringSettings steeringSettings = new SteeringSettings();		
	public AxleSettings axleSettings = new AxleSettings();
}
