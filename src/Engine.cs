/*
 * Simulates the motor and wheels. EngineSettings holds tuning values and can be copied. Each
 * FixedUpdate, Engine takes torque and acceleration from the current motorSpeed, adds throttle,
 * steers and drives the front wheels and then the rear ones, and feeds wheel reaction back into
 * motorSpeed. It then brakes the rear wheels on reverse input, applies motor drag, and holds the
 * car still before the race. Boost swaps in a second settings set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class EngineSettings
{
	public bool frontWheelDrive = true;
	public bool rearWheelDrive = true;

	public float motorDrag = 0.3f;
	public float maxAcceleration = 60f;
	public float maxMotorSpeed = 60f;
	public float minTorque = 35f;
	public float maxTorque = 45f;
	public float downForceFactor = 1f;
	public float steerFactor = 1f;
	
	public bool isPlayer = true;

	public EngineSettings(){}

	public EngineSettings(EngineSettings other)
	{
		motorDrag = other.motorDrag;
		maxAcceleration	=	other.maxAcceleration;
		maxMotorSpeed = other.maxMotorSpeed;
		minTorque = other.minTorque;
		maxTorque = other.maxTorque;
		downForceFactor	=	other.downForceFactor;
		steerFactor	=	other.steerFactor;
		isPlayer	=	other.isPlayer;
	}
	
	/// <summary>
	/// Copies the same fields as the other copy constructor but marks the result as not a player.
	/// </summary>
	public EngineSettings(EngineSettings other, float AIMagnificationFactor)
	{
		motorDrag = other.motorDrag;
		maxAcceleration	=	other.maxAcceleration;
		maxMotorSpeed = other.maxMotorSpeed;
		minTorque = other.minTorque;
		maxTorque = other.maxTorque;
		downForceFactor	=	other.downForceFactor;
		steerFactor	=	other.steerFactor;
		isPlayer	=	false;
	}
}

public class Engine : MonoBehaviour 
{
	private Transform[] wheelTransforms;
	
	public bool cripple = false;

	private float currentGroundSpeed = 0;
	private float motorTorque = 0;
	private float motorAccel = 0;
	private float steeringAngle = 0;
	
	private VehicleControls controls;
	private Rigidbody rb;
	private VehicleSetup vehicleSetup;
	
	private SteeringSettings _steeringSettings;
	public SteeringSettings steeringSettings
		{
			get
			{
				// Each read reloads the settings from VehicleSetup, so they always match the
				// current vehicle settings.
				_steeringSettings = vehicleSetup.currentSettings.steeringSettings;
				return _steeringSettings;
			}
			set
			{
				_steeringSettings = value;
			}
		}

	private float _motorSpeed = 0;
	public float motorSpeed
	{
		get
		{
			return _motorSpeed;
		}
		set
		{
			_motorSpeed = value;
		}
	}
	
	private List<WheelControl> _allWheels;
	public List<WheelControl> allWheels
		{
			get
			{
				return _allWheels;
			}
		}

	private List<WheelControl> _frontWheels;
	public List<WheelControl> frontWheels
		{
			get
			{
				return _frontWheels;
			}
		}

	private List<WheelControl> _rearWheels;
	public List<WheelControl> rearWheels
		{
			get
			{
				return _rearWheels;
			}
		}
	
	public float groundSpeed
	{
		get
		{
			return currentGroundSpeed;
		}
	}
	
	private bool _boost = false;
	public bool boost
		{
			get
			{
				return _boost;
			}
			set
			{
				_boost = value;
			}
		}
	
	public EngineSettings engineSettings
	{
		get
		{
			// While boost is on, every setting read in FixedUpdate comes from boostSettings.
			return boost ? vehicleSetup.currentSettings.boostSettings : vehicleSetup.currentSettings.engineSettings;
		}
	}
	
	public bool grounded
	{
		get
		{
			// False until Start fills the wheel list. After that it is true only if every wheel is
			// grounded, and true for an empty list.
			if (_allWheels == null)
				return false;
			
			bool value = true;
			foreach (WheelControl wheel in _allWheels)
			{
				value = value && wheel.grounded;
			}
			
			return value;
		}
	}
	
	private bool _activated = true;
	public bool activated
	{
		get
		{
			return _activated;
		}
		set
		{
			_activated = value;
		}
	}
	
	/// <summary>
	/// Becomes true 0.1 s after Start and enables the pre-race hold at the end of FixedUpdate.
	/// </summary>
	private bool wheelsBlocked = false;
	
	public bool isSelectionScreen = false;
	
	void Start() 
	{
		vehicleSetup = GetComponent<VehicleSetup>();
		controls = GetComponent<VehicleControls>();
		rb = GetComponentInChildren<Rigidbody>();
	
		var wheelComponents = GetComponentsInChildren(typeof(WheelControl));
		
		_frontWheels = new List<WheelControl>();
		_rearWheels = new List<WheelControl>();
		_allWheels = new List<WheelControl>();
		foreach (WheelControl wheel in wheelComponents)
		{
			// Wheels that are neither front nor rear go only into allWheels, and FixedUpdate never
			// updates them.
			if (wheel.wheelType == WheelLocation.front)
				_frontWheels.Add(wheel);
			else if (wheel.wheelType == WheelLocation.rear)
				_rearWheels.Add(wheel);
			
			_allWheels.Add(wheel);
		}
		
		// A forward push of 3 units/s when the car spawns.
		rigidbody.velocity += transform.forward * 3f;
		
		StartCoroutine("BlockWheels");
	}
		
	private void UpdateWheels(List<WheelControl> wheels, float steeringPower)
	{
		foreach (WheelControl wheel in wheels)
		{
			// Front wheels steer with input when front steering is on, and rear wheels steer
			// opposite when rear steering is on. Any other wheel stays straight.
			int steeringTransform = 0;
			
			if ((wheel.wheelType == WheelLocation.front && steeringSettings.frontWheelSteering))
			{
				steeringTransform = 1;
			}
			if (wheel.wheelType == WheelLocation.rear && steeringSettings.rearWheelSteering)
			{
				steeringTransform = -1;
			}
			
			// Example: power 1 and angle 30 give the direction (0.333, 0, 0.667), about 26.6
			// degrees of yaw.
			wheel.transform.localRotation = Quaternion.LookRotation
			(new Vector3(steeringTransform * steeringPower * (steeringAngle/90f), 0f, 1f + -1f * Mathf.Abs(steeringPower * (steeringAngle / 90f))));
			
			if (wheel.driven)
			{
				wheel.ApplyTorque(motorSpeed);
			}
			
			wheel.ControlledUpdate();
		}

		// Feedback is gathered after every wheel in the list has been updated. Dividing by
		// motorTorque makes a stronger motor less affected by wheel reaction.
		foreach (WheelControl wheel in wheels)
		{
			if (motorTorque != 0 && wheel.grounded)
			{
				motorSpeed += wheel.motorFeedback / motorTorque;
			}
		}
	}
	
	private void BrakeWheels(List<WheelControl> wheels, bool brake)
	{
		foreach (WheelControl wheel in wheels)
		{
			wheel.braking = brake;
		}
	}
	
	private IEnumerator BlockWheels()
	{
		yield return new WaitForSeconds(0.1f);
		wheelsBlocked = true;
	}
	
	void FixedUpdate() 
	{
		if (!activated)
			return;
		
		currentGroundSpeed = Utils.FlattenY(rb.velocity).magnitude;
		
		float maxAccel = engineSettings.maxAcceleration;
		
		// Reverse input is limited to three quarters of full throttle.
		float brakeMult = -0.75f;
		
		float motorInput = Mathf.Clamp(controls.motorInput, brakeMult, 1f);
		
		float steeringInput = Mathf.Clamp(controls.steeringInput, -1f, 1f);
		
		// Static stuff.
		
		motorTorque = Mathf.Lerp(engineSettings.maxTorque/30f, engineSettings.minTorque/30f, motorSpeed / (engineSettings.maxMotorSpeed)) * Mathf.Abs(motorInput) * (cripple ? 0.1f : 1f);
		
		// Torque goes from maxTorque/30 at rest to minTorque/30 at maxMotorSpeed, scaled by the
		// size of the input and by 0.1 when crippled. With 45 and 35 at half speed that is about
		// 1.33. The floor of 1 also keeps the later divisions by motorTorque away from zero.
		if (motorTorque < 1f)
			motorTorque = 1f;
		
		// Acceleration falls from maxAccel*(1+r) at rest to 0 at maxMotorSpeed*(1+r), where r is
		// the rubber band factor. Lerp clamps, so there is none above that speed. With 60 and 60,
		// r 0 and motorSpeed 30, it is 30.
		motorAccel = Mathf.Lerp(maxAccel + maxAccel * controls.rubberBandFactor, 0f, motorSpeed / (engineSettings.maxMotorSpeed + engineSettings.maxMotorSpeed * controls.rubberBandFactor));
		
		// Steering narrows from maxSteeringAngle at rest to minSteeringAngle at highSpeed and
		// above.
		steeringAngle = Mathf.Lerp(steeringSettings.maxSteeringAngle, steeringSettings.minSteeringAngle, currentGroundSpeed / steeringSettings.highSpeed);
		
		motorSpeed += motorInput * motorAccel * Time.fixedDeltaTime;
		
		// Physx is not so keen on stopping.
		if (!RacePhase.inProgress)
			motorSpeed = 0;
		
		// Follow through.
		
		UpdateWheels(frontWheels, steeringInput);
		// Rear wheels run after the front ones, so they get a motorSpeed already changed by
		// front-wheel feedback.
		UpdateWheels(rearWheels, steeringInput);

		// Reverse input while still rolling forward faster than 1 unit/s brakes the rear wheels.
		bool softBrake = controls.motorInput < 0 && currentGroundSpeed > 1f && Vector3.Dot(transform.forward, rigidbody.velocity.normalized) >= 0f;
		
		BrakeWheels(rearWheels, softBrake);			
		
		if (motorTorque != 0)
		{
			// Motor speed decays by motorDrag/motorTorque per second; with 0.3 and torque 1, that
			// is about 30% per second.
			motorSpeed += -motorSpeed * engineSettings.motorDrag / motorTorque * Time.fixedDeltaTime;
		}
		
		if (!RacePhase.inProgress && wheelsBlocked && !rb.isKinematic)
		{
			// Before the race, horizontal velocity is zeroed for AI cars and the player creeps
			// forward at 0.1. Vertical velocity is kept so the car still settles onto the ground.
			Vector3 targetVelocity = vehicleSetup.controlType == CarControlType.Player ? transform.forward * 0.1f : Vector3.zero;
			targetVelocity.y = rb.velocity.y;
			rb.velocity = targetVelocity;
		}
	}
}
