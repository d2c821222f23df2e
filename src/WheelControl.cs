using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Per-wheel suspension and contact state shared by wheel implementations.
/// </summary>
public interface SuspensionData
{
	float compressionDifference
	{
		get;
	}
	
	WheelSettings settings
	{
		get;
		set;
	}
	
	bool braking
	{
		get;
		set;
	}
	
	//This wheel's location on the car
	WheelLocation location
	{
		get;
	}
	
	//A torque value to be applied to the wheel axis.
	float motorFeedback
	{
		get;
	}
	
	//How far has the wheel suspension been compressed
	float compression
	{
		get;
		set;
	}
	
	//True if the wheel is touching the ground
	bool grounded
	{
		get;
	}
	
	//True if the torque from the engine is applied to the wheel
	bool driven
	{
		get;
		set;
	}
	
	//Slipping factor
	float slipping
	{
		get;
	}
	
	//The plane normal of the ground the wheel is in touch with
	Vector3 contactNormal
	{
		get;
	}
	
	//The world space point where the wheel and the ground are in contact.
	Vector3 contactPoint
	{
		get;
	}
	
	//Current speed over the ground
	float currentGroundSpeed
	{
		get;
	}	
}

[System.Serializable]
public class WheelControl : MonoBehaviour, SuspensionData
{
	#region Suspension impl
	
	public WheelLocation wheelType = WheelLocation.front;
	public float rotationSpeed;
	public float torque;
	float wheelCircumference;
	
	public float wheelWidth;
	float usedSideFriction;
	float usedForwardFriction;
	
	float sideSlip;
	float forwardSlip;
	
	Vector3 _contact = Vector3.zero;
	Vector3 _normal = Vector3.zero;
	
	public bool activated = true;
	public bool tractionActivated = true;
	public bool suspensionActivated = true;
	
	float compressionDiff;
	float previousCompression;
	
	public float compressionDifference
	{
		get
		{
			return compressionDiff;
		}
	}
	
	#region Properties
	
	Transform trans;
	VehicleSetup vehicleSetup;
	VehicleSettings vehicleSettings;
	WheelSettings _settings;

	/// <summary>
	/// The getter reads live axle settings every time, so anything assigned through the setter is
	/// overwritten on the next read.
	/// </summary>
	public WheelSettings settings
	{
		get
		{
			_settings = vehicleSetup.currentSettings.axleSettings.GetSettingsForAxle(wheelType);
			return _settings;			
		}
		set
		{
			_settings = value;
		}
	}
	
	bool _braking;
	public bool braking
	{
		get
		{
			return _braking;
		}
		set
		{
			_braking = value;
		}
	}
	
	public WheelLocation location
	{
		get
		{
			return wheelType;
		}
	}
	
	float _motorFeedback = 0.0f;
	public float motorFeedback
	{
		get
		{
			return _motorFeedback;
		}
	}

	float _wheelDelta;
	public float compression
	{
		get
		{
			return _wheelDelta;
		}
		set
		{
			_wheelDelta = value;
		}
	}
	
	bool _grounded;
	public bool grounded
	{
		get
		{
			return _grounded;
		}
	}
		
	bool _driven;
	/// <summary>
	/// Like settings, the drive flag is read from the engine settings on each get and overrides the
	/// setter.
	/// </summary>
	public bool driven
	{
		get
		{
			EngineSettings es = vehicleSetup.currentSettings.engineSettings;
			
			if (wheelType == WheelLocation.front)
			{
				_driven = es.frontWheelDrive;
			}
			else
			{
				_driven = es.rearWheelDrive;
			}
			
			return _driven;
		}
		set
		{
			_driven = value;
		}
	}
	
	float _slipping;
	public float slipping
	{
		get
		{
			return _slipping;
		}
	}


	public List<WheelTerrainEffect> terrainEffects;
	public WheelWaterSplash waterSplashEffect;
	
	public Vector3 contactPoint
	{
		get
		{
			return _contact;
		}
	}
	
	public Vector3 contactNormal
	{
		get
		{
			return _normal;
		}
	}
	
	float _currentGroundSpeed;
	public float currentGroundSpeed
	{
		get
		{
			return _currentGroundSpeed;
		}
	}
	
	#endregion
	
	Rigidbody parent;
	
	//The wheel graphic (tire only, not rim)
	public Transform _graphic;
	
	public Transform counterRotationTransform;
	
	//The wheel graphic used to apply rotation to wheel graphic
	Transform _rotator;
	
	Vector3 sideForce;
	
	public Transform graphic
	{
		get
		{
			return _graphic;
		}
		set
		{
			_graphic = value;
		}
	}
	
	public Transform rotator
	{
		get
		{
			return _rotator;
		}
		set
		{
			_rotator = value;
		}
	}

	void Awake()
	{
		parent = Utils.GetComponentInParents<Rigidbody>(transform);
		vehicleSetup = Utils.GetComponentInParents<VehicleSetup>(transform);
		
		if (_graphic == null)
		{
			graphic = transform.FindChild("Graphic");
		}

		rotator = graphic.transform.FindChild("Rotator");
		
		if (rotator == null)
		{
			rotator = graphic;
		}
		
		trans = transform;
	}
	
	void Start()
	{
		//Ugly DeathCube hack
		MeshFilter mf = (MeshFilter)graphic.GetComponentInChildren(typeof(MeshFilter));
		// The mesh-based width is replaced by a fixed 0.2.
		Vector3 p = new Vector3(mf.sharedMesh.bounds.extents.x, 0.0f, 0.0f);
		
		p = graphic.transform.TransformPoint(p);		
		Vector3 pp = graphic.transform.TransformPoint(Vector3.zero);		
		wheelWidth = (p - pp).magnitude;
		wheelWidth = 0.2f;
	}
	
	//this.angle = angle of the wheel (relative to the parent).
	//0 = straight forward
	//-1 = hard left
	//1 = hard right
	public void Turn (float angle)
	{
		// A steering input of ±1 gives a 90° wheel angle, and 0.5 gives 45°.
		trans.localRotation = Quaternion.LookRotation(new Vector3(angle, 0.0f, 1.0f + -1.0f * Mathf.Abs(angle)));
	}
	
	public void ApplyTorque (float tq)
	{
		rotationSpeed = tq;
	}
	
	/// <summary>
	/// Must be called from the physics step; it uses fixedDeltaTime and adds forces.
	/// </summary>
	public void ControlledUpdate ()
	{
		RaycastHit hit;
		
		//down = the direction that the ray shoots out of the wheel into the ground
		Vector3 down = -trans.up;
		
		//Cast the ray down into the Surface, Road or Offroad layers. If it hits
		//any of those,  the wheel is touching the ground.
		_grounded = Physics.Raycast(
					trans.position, 
					down, 
					out hit, 
					settings.suspensionRange + settings.wheelRadius, 
					Utils.GetLayer("Surface") | Utils.GetLayer("Road") | Utils.GetLayer("Offroad"));
		
		//the wheel is touching the ground:
		if (grounded)
		{	
			//velocity = how fast the wheel is moving where it hits the ground
			Vector3 velocity = parent.GetPointVelocity(hit.point);
			
			//relativeVelocity = velocity relative to wheel angle
			Vector3 relativeVelocity = trans.InverseTransformDirection(velocity);
			
			//force in the direction of sideways
			Vector3 xVeloc = trans.TransformDirection(new Vector3(relativeVelocity.x, 0.0f, 0.0f));
			
			//force in the direction of up
			Vector3 zVeloc = trans.TransformDirection(new Vector3(0.0f, relativeVelocity.y, 0.0f));
			
			//The distance from the wheel origin to where the ground raycast hit
			float distanceFromOrigin = hit.distance;
			
			//How compressed/extended is the suspension? if the wheel was compressed
			//all the way to the car body and the car wasn't in the air,
			//extSusp = 0, if it was fully extended extSusp = 1.
			float extSusp = 1.0f - distanceFromOrigin / (settings.suspensionRange + settings.wheelRadius);
			
			//amount of force that the suspension uses to get back to its
			//original length; the more the suspension is stretched out, the more
			//force it uses
			Vector3 springForce = -down * extSusp * settings.suspensionForce;
						
			// Positive when the suspension is extending compared with the previous step.
			compressionDiff = previousCompression - extSusp;
			previousCompression = extSusp;
			
			//force the suspension exerts to dampen movement
			Vector3 fSdampForce = xVeloc * -settings.sidewaysDamp;
			
			//force the suspension exerts to absorb bumps
			Vector3 springDamp = zVeloc * -settings.suspensionDamp;
			
			float sideSlipFriction = settings.sidewaysFriction;
			
			float minForwardFriction = settings.forwardFriction;
			
			//power: How much the wheel is slipping forward
			float power = relativeVelocity.z - rotationSpeed;
			
			//forwardFriction is the amount of friction that is used for slipping
			//forward = back and forth.
			//The Lerp function returns a value between minForwardFriction and
			//forwardSlipFriction.
			float forwardFriction = Mathf.Lerp(minForwardFriction, settings.forwardSlipFriction, forwardSlip * forwardSlip);
			
			// With factor 0.7 and extSusp 0.5, friction drops to 65% of its value, so a barely
			// loaded wheel grips less.
			forwardFriction = Mathf.Lerp(forwardFriction, forwardFriction * extSusp, settings.compressionFrictionFactor);
			
			//usedForwardFriction smoothly steps toward forwardFriction
			usedForwardFriction = Mathf.Lerp(usedForwardFriction, forwardFriction,  Time.fixedDeltaTime / settings.frictionSmoothing);
			
			//Slip force forward
			Vector3 ffSlipForce = trans.TransformDirection(new Vector3 (0.0f, 0.0f, -power)) * usedForwardFriction;
			
			//interpolates forwardSlip between forwardSlipForce - forwardSlipVelocity
			forwardSlip = Mathf.Lerp(ffSlipForce.magnitude / settings.forwardSlipForce, power / settings.forwardSlipVelocity, settings.forwardStiffnessFactor);

			//the same as above, but for sideways:

			float sidePower = relativeVelocity.x;
			float sideFriction = Mathf.Lerp(sideSlipFriction, settings.sidewaysSlipFriction, sideSlip * sideSlip);
			sideFriction = Mathf.Lerp(sideFriction, sideFriction * extSusp, settings.compressionFrictionFactor);
			usedSideFriction = Mathf.Lerp(usedSideFriction, sideFriction, Time.fixedDeltaTime / settings.frictionSmoothing);
			sideForce = trans.TransformDirection(new Vector3 (-sidePower, 0.0f, 0.0f)) * usedSideFriction;
			sideSlip = Mathf.Lerp(sideForce.magnitude / settings.sidewaysSlipForce, sidePower / settings.sidewaysSlipVelocity, settings.sidewaysStiffnessFactor);
						
			Vector3 velXZ = parent.velocity;
			velXZ.y = 0.0f;
			
			_currentGroundSpeed = velXZ.magnitude;
			
			//Fake down-pressure on the wheel to improve cornering as speed increases
			Vector3 dForce = down * _currentGroundSpeed * settings.downForce;
			
			if (suspensionActivated)
			{
				parent.AddForceAtPosition(springForce + springDamp, hit.point);  
			}

			// Without traction the wheel hands no torque back to the engine, as in the air.
			_motorFeedback = 0.0f;
			
			if (tractionActivated)
			{
				//ANGLE SLIPPING
				//Apply slipping if the surface angle under wheels is going
				//away from up.
				float angle = Vector3.Angle(Vector3.up, hit.normal);
				
				if (angle > 25.0f)
				{
					// On ground steeper than 25°, forward grip scales by 25/angle, so 50° halves
					// it.
					ffSlipForce *= (25.0f / angle);
				} 
				
				//apply forces to the parent rigidbody
				Vector3 force;
				
				//the fluff friction of the wheel is mostly applied when the
				//car is braking, but since we're putting the brakes on, we
				//can use a simpler, "real" friction value
				if (braking)
				{
					// Braking replaces the slip model with drag against the heading of
					// sqrt(speed)*5, so 16 m/s gives 20.
					force = new Vector3(trans.forward.x, 0.0f, trans.forward.z) * -Mathf.Sqrt(_currentGroundSpeed) * 5.0f + fSdampForce;
				}
				else
				{
					force = ffSlipForce + sideForce + fSdampForce + dForce;
				}
				
				parent.AddForceAtPosition(force, hit.point);
				
				//the torque applied to the wheel axis by the engine
				if (driven)
				{
					_motorFeedback = power * usedForwardFriction * Time.fixedDeltaTime;
				}
				else
				{
					_motorFeedback = 0.0f;
					// A wheel without drive is spun up by the ground, so it rolls freely.
					rotationSpeed += power;
				}
			}
			
			_contact = hit.point;
			_normal = hit.normal;
			
			_slipping = sideSlip;
			
			if (!settings.lockGraphics)
			{
				//finally, apply all this fancy physics to the wheel graphic
				Vector3 before = graphic.position;
				// The tire sits one radius above the hit point.
				Vector3 newPos = trans.position + down * (distanceFromOrigin - settings.wheelRadius);
				graphic.position = newPos;
				compression = (graphic.position - before).magnitude;
			}
		}

		//the wheel is not touching the ground
		else 
		{
			_motorFeedback = 0.0f;
			
			Vector3 maxSuspPoint = trans.position + down * settings.suspensionRange;
			
			graphic.position = Vector3.Lerp(graphic.position, maxSuspPoint, Time.deltaTime * 10.0f);
			
			// In the air the stored compression is left unchanged, so the difference equals the
			// last compression.
			compressionDiff = previousCompression;
			previousCompression = compressionDiff;
			
			//Nothing on the ground means nothing is slipping
			_slipping = 0.0f;
		}
		
		//finally, update the wheel graphic
		UpdateWheelGraphic();
	}	
	
	void UpdateWheelGraphic ()
	{		
		//wheelCircumference = how far the car moves forward in one full
		//revolution of the wheel
		wheelCircumference = settings.wheelRadius * Mathf.PI * 2.0f;		
		
		// Rotation is skipped when NaN so a bad value does not spread into the transform.
		if (!float.IsNaN(rotationSpeed))
		{
			int inv = settings.invertGraphicRotation ? -1 : 1;
		
			//physical, true spin based on speed
			float anglePerFrame = 360.0f * (rotationSpeed / wheelCircumference) * Time.fixedDeltaTime * inv;	
			
			rotator.transform.Rotate(anglePerFrame, 0.0f, 0.0f);
		}

		if (counterRotationTransform != null)
		{
			float curAngle = trans.localRotation.eulerAngles.y;
			
			counterRotationTransform.localRotation = Quaternion.Euler(new Vector3(0.0f, -curAngle, 0.0f));
		}
	}
	#endregion
}
