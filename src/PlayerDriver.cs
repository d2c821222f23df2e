using UnityEngine;

/// <summary>
/// The player's keys: the axes drive and steer, Jump jumps, Use uses the held item and Respawn
/// puts the car back at the previous waypoint. Acts only on the car configured as Player.
/// </summary>
public class PlayerDriver : DriverInput
{
	void Update()
	{
		if (vehicleSetup.controlType != CarControlType.Player || Pause.paused)
		{
			return;
		}
		
		controls.steeringInput = Input.GetAxis("Horizontal");
		controls.motorInput = Input.GetAxis("Vertical");
		
		if (Input.GetButtonDown("Jump"))
		{
			controls.Jump();
		}
		
		if (Input.GetButtonDown("Use"))
		{
			inventory.Use();
		}
		
		// Before the start there is nothing to go back to.
		if (Input.GetButtonDown("Respawn") && RacePhase.inProgress)
		{
			controls.ForceRespawn();
		}
	}
}
