using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Per-axle wheel tuning. The copy constructor must be kept in step with any new field.
/// </summary>
[System.Serializable]
public class WheelSettings
{
	public List<WheelControl> wheels;
	
	//mass
	public float mass = 1.0f;
	
	//wheel radius (meters)
	public float wheelRadius = 0.31f;
	
	//a force pressing the wheel down relative to its movement speed
	public float downForce = 0.0f;
	
	//gyroscopic force		
	public float gyroForce = 0.0f;
	
	//how fast sideways wheel movement is dampened away
	public float sidewaysDamp = 2.0f;
	
	//how fast the suspension damps after hitting a bump
	public float suspensionDamp = 60.0f;
	
	//how long the suspension's range is
	public float suspensionRange = 0.06f;
	
	//how strongly the suspension pushes back
	public float suspensionForce = 500.0f;
	
	//used to reduce friction as compression lessens, useful for suspension effect
	public float compressionFrictionFactor = 0.7f;
	
	//minimum sideways friction
	public float sidewaysFriction = 30.0f;
	
	//sideways velocity used to compute the sideways slip
	public float sidewaysSlipVelocity = 50.0f;
	
	//sideways force used to compute the sideways slip
	public float sidewaysSlipForce = 200.0f;
	
	//maximum sliding friction sideways
	public float sidewaysSlipFriction = 200.0f;
	
	//(0 = proportional to slip force, 1 = proportional to sideways speed)
	public float sidewaysStiffnessFactor = 0.1f;
	
	//minimum forward friction
	public float forwardFriction = 25.0f;
	
	//forward velocity used to compute the forward slip
	public float forwardSlipVelocity = 25.0f;
	
	//forward force used to compute the forward slip
	public float forwardSlipForce = 40.0f;
	
	//maximum sliding friction forward
	public float forwardSlipFriction = 25.0f;
	
	//(0 = proportional to slip force, 1 = proportional to forward speed)
	public float forwardStiffnessFactor = 0.1f;
	
	//how smoothly the used friction follows its target value
	public float frictionSmoothing = 1.0f;
	
	public bool lockDifferential = true;
	
	//locks the graphics in place
	public bool lockGraphics = false;
	
	//inverts the rotation direction of the wheel graphic
	public bool invertGraphicRotation = false;

	//copy constructor
	public WheelSettings (WheelSettings ws)
	{
		//internal
		mass = ws.mass;
		wheelRadius = ws.wheelRadius;
	
		//gyroscopic
		gyroForce = ws.gyroForce;
		downForce = ws.downForce;

		
		//suspension stuff
		suspensionRange = ws.suspensionRange;
		
		suspensionForce = ws.suspensionForce;
		suspensionDamp = ws.suspensionDamp;
		compressionFrictionFactor = ws.compressionFrictionFactor;
		
		//lateral/sideways friction
		sidewaysFriction = ws.sidewaysFriction;
		sidewaysDamp = ws.sidewaysDamp;
		sidewaysSlipVelocity = ws.sidewaysSlipVelocity;
		sidewaysSlipForce = ws.sidewaysSlipForce;
		sidewaysSlipFriction = ws.sidewaysSlipFriction;
		sidewaysStiffnessFactor = ws.sidewaysStiffnessFactor;
		
		//forward friction
		forwardFriction = ws.forwardFriction;
		forwardSlipVelocity = ws.forwardSlipVelocity;
		forwardSlipForce = ws.forwardSlipForce;
		forwardSlipFriction = ws.forwardSlipFriction;
		forwardStiffnessFactor = ws.forwardStiffnessFactor;
		frictionSmoothing = ws.frictionSmoothing;
		
		//other
		lockDifferential = ws.lockDifferential;
		lockGraphics = ws.lockGraphics;
		invertGraphicRotation = ws.invertGraphicRotation;
	}

	//plain constructor - some default values
	public WheelSettings ()
	{
		//internal
		mass = 1.0f;
		wheelRadius = 0.31f;
	
		//gyroscopic
		downForce = 0.0f;
		gyroForce = 0.0f;
		
		//lateral/sideways damping
		sidewaysDamp = 2.0f;
		
		//suspension
		suspensionDamp = 60.0f;
		suspensionRange = 0.06f;
		suspensionForce = 500.0f;
		compressionFrictionFactor = 0.7f;
		
		//lateral/sideways friction
		sidewaysFriction = 30.0f;
		sidewaysSlipVelocity = 50.0f;
		sidewaysSlipForce = 200.0f;
		sidewaysSlipFriction = 200.0f;
		sidewaysStiffnessFactor = 0.1f;
		
		//forward friction
		forwardFriction = 25.0f;
		forwardSlipVelocity = 25.0f;
		forwardSlipForce = 40.0f;
		forwardSlipFriction = 25.0f;
		forwardStiffnessFactor = 0.1f;
		frictionSmoothing = 1.0f;
		
		//other
		lockGraphics = false;
		invertGraphicRotation = false;
	}
}
