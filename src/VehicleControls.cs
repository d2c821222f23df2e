/*
 * Runs a racing vehicle's driver-side behaviour: it damps steering and motor input, which are
 * zeroed outside a running race, and it performs jumps, spins the car on hits and moves it back to
 * its last waypoint after a crash. Start caches sibling components and the child wheels, then
 * starts a crash check every 0.2 s and, when an Animation is set, an endless coroutine that blends
 * lean and fall poses. The coroutines share flags: recovering stops crash recovery from running
 * twice, respawning blocks waypoint triggers, jumping and falling gate new jumps and fall poses,
 * and a counter lets jumps and slips switch traction off independently. Coroutines are started by
 * name, so StopCoroutine with the same string can cancel them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VehicleControls : MonoBehaviour 
{
	/// <summary>
	/// The local position of this object at Start is the rest pose that JumpImpl sags away from and
	/// eases back to.
	/// </summary>
	public GameObject bodyGraphic;
	public float jumpForce = 8.0f;
	public float jumpBuildupTime = 0.1f;
	public float jumpSag = 0.15f;

	/// <summary>
	/// Seconds a crashed car is given to right itself before RecoverCrash forces a respawn.
	/// </summary>
	public float respawnTimeout = 2.0f;
	public Animation carAnimation;

	public string jumpSoundID = "jump";
	
	VehicleSetup vehicleSetup;
	Engine engine;
	CarEffects carEffects;
	public float slipDuration = 2.0f;
	
	// Read live: VehicleSetup picks currentSettings in its Update, after this Start, and again
	// whenever the control type changes.
	SteeringSettings steeringSettings
	{
		get
		{
			return vehicleSetup.currentSettings.steeringSettings;
		}
	}
	Timer airborneTimer;

	public string landSoundID;
	ManagedClip jumpSound;
	ManagedClip landSound;

	RacePosition position;
	bool recovering;
	bool prevGrounded;
	bool respawning;

	Vector3 bodyGraphicPosition;
	public AnimationProperties props;

	public float speed
	{
		get
		{
			return engine.groundSpeed;
		}
	}	
	
	public float motorSpeed
	{
		get
		{
			return engine.motorSpeed;
		}
	}
	
	private float _steeringInput;
	public float steeringInput
	{
		get
		{ 
			return _steeringInput; 
		}
		set 
		{
			if (!RacePhase.inProgress)
			{
				_steeringInput = 0.0f;
				return;
			}
			// Each set moves the stored value a fraction deltaTime * steeringDamp toward the
			// input; at 60 fps with a damp of 6 the fraction is 0.1, so holding 1 gives 0.1, 0.19,
			// 0.271 and so on. Lerp clamps the fraction at 1, so a very large damp follows the
			// input at once.
			_steeringInput = Mathf.Lerp(_steeringInput, value, Time.deltaTime * steeringSettings.steeringDamp);
		}
	}
	
	private float _motorInput;
	public float motorInput
	{
		get
		{ 
			return _motorInput; 
		}
		set 
		{
			if (!RacePhase.inProgress)
			{
				_motorInput = 0.0f;
				return;
			}
			_motorInput = value;
		}
	}

	private bool _slipping;
	public bool slipping
	{
		get
		{
			return _slipping;
		}
	}
	
	/// <summary>
	/// Sums every wheel's slip rather than averaging it, so the total grows with the wheel count;
	/// airborne wheels add 0.
	/// </summary>
	public float slipValue
	{
		get
		{
			float v  = 0;
			
			foreach (WheelControl w in engine.allWheels)
			{
				v += w.slipping;
			}
			
			return v;
		}
	}
	
	protected float _rubber;
	public float rubberBandFactor
	{
		get
		{
			return _rubber;
		}
		set
		{
			_rubber = value;
		}
	}
	
	#region Waypoint logic
	public bool canTriggerWaypoints
	{
		get
		{
			return !respawning;
		}
	}
	
	#endregion
	
	#region Traction logic
	List<WheelControl> wheels;
	private bool jumping;
	private bool falling;
	
	/// <summary>
	/// Each false set raises the count and each true set lowers it, and traction is on only at
	/// zero; if a slip and a jump overlap (count 2), the first to end leaves it at 1 and traction
	/// stays off until the second ends too. The setter then pushes the result to every wheel.
	/// </summary>
	int tractionOffCounter = 0;
	public bool tractionActive
	{
		get
		{
			return tractionOffCounter == 0;
		}
		set
		{
			if (value)
			{
				tractionOffCounter--;
			}
			else
			{
				tractionOffCounter++;
			}
			
			foreach (WheelControl c in wheels)
			{
				c.tractionActivated = tractionActive;
			}
		}
	}
	
	public bool suspensionActive
	{
		get
		{
			// Only the first wheel is read, which matches the rest as long as the state is changed
			// through this setter; it needs at least one wheel.
			return wheels[0].suspensionActivated;
		}
		set
		{
			foreach (WheelControl c in wheels)
			{
				c.suspensionActivated = value;
			}
		}
	}
	
	#endregion
	
	void Start()
	{
		// The wheel list must exist before anything sets tractionActive or suspensionActive,
		// because both setters loop over it.
		wheels = new List<WheelControl>(GetComponentsInChildren<WheelControl>());		
		vehicleSetup = GetComponent<VehicleSetup>();
		engine = GetComponent<Engine>();
		carEffects = GetComponent<CarEffects>();
		position = GetComponent<RacePosition>();
		
		bodyGraphicPosition = bodyGraphic.transform.localPosition;
				
		// A missing clip leaves the sound null, and both are null-checked before they play.
		if (ManagedAudio.HasClip(jumpSoundID))
		{
			jumpSound = ManagedAudio.GetClip(jumpSoundID);
		}

		if (!string.IsNullOrEmpty(landSoundID) && ManagedAudio.HasClip(landSoundID))
		{
			landSound = ManagedAudio.GetClip(landSoundID);
		}
		
		InvokeRepeating("CheckCrash", 0.2f, 0.2f); 
		
		if (carAnimation != null)
		{
			carAnimation.Play("idle");
			StartCoroutine("DoAnimation");
		}
	}
	
	IEnumerator DoAnimation()
	{
		while (true)
		{
			// Weights follow steering: input 0.6 gives leanLeft 0.6, leanRight 0 and idle 0.4,
			// while -1 gives leanRight 1 and idle 0.
			carAnimation.Blend("leanLeft", Mathf.Clamp01(steeringInput));
			carAnimation.Blend("leanRight", Mathf.Clamp01(-steeringInput));
			carAnimation.Blend("idle", 1.0f - Mathf.Abs(steeringInput));
		
			if (!position.mostlyGrounded)
			{
				if (prevGrounded || airborneTimer == null)
				{
					// The timer restarts on the first frame off the ground (or the first frame at
					// all), so the fall pose begins only after 0.1 s airborne and small bumps do not
					// trigger it.
					airborneTimer = new Timer(0.1f);
				}

				// falling stays true while a DoFall runs, so only one is started per fall.
				if (!falling && airborneTimer.expired)				
				{					
					StartCoroutine("DoFall");
				}
				
			}
			
			prevGrounded = position.mostlyGrounded;
			yield return null;
		}
	}
	
	IEnumerator DoFall()
	{
		falling = true;
		
		// When the landing blend ends after this timer has expired, compress is played at a weight
		// of (t.time / 0.5, clamped to 1) cubed; t.time 0.25 gives 0.125, and 0.5 or more gives
		// the full weight.
		Timer t = new Timer(0.2f);
		carAnimation["stretchOut"].speed = props.GetBaseSpeed("stretchOut");
		carAnimation.CrossFade("stretchOut");
		while (!position.mostlyGrounded)
		{
			yield return null;
		}
		
		// stretchOut is frozen where it got to, and stretchIn starts at one minus that point; a
		// stretch frozen at 0.3 starts stretchIn at 0.7, so a short fall gets a short recovery.
		carAnimation["stretchOut"].speed = 0.0f;
		float animTime = carAnimation["stretchOut"].normalizedTime;
		
		carAnimation.CrossFade("stretchIn", 0.1f);
		carAnimation["stretchIn"].normalizedTime = 1.0f - animTime;
		
		// Cleared before stretchIn finishes, so a new fall can start while the car is still
		// recovering from the last one.
		falling = false;
		
		while (carAnimation.IsPlaying("stretchIn"))
		{
			yield return null;
		}

		if (t.expired)
		{
			carAnimation.Play("compress");
			carAnimation["compress"].weight = Mathf.Pow(Mathf.Clamp01(t.time / 0.5f), 3.0f);
		}
	}
	
	void CheckCrash()
	{
		// recovering is also set by ForceRecover, so a crash during a forced respawn starts no
		// second recovery.
		if (!recovering && position.crashed)
		{
			StartCoroutine("RecoverCrash");
		}
	}
	
	public void ForceRespawn()
	{
		ForceRespawn(position.previousWaypoint);
	}
	
	/// <summary>
	/// Does nothing for a kinematic body or while a recovery runs. Otherwise it makes wp the
	/// respawn point and wp.next the next target, so wp must not be null.
	/// </summary>
	public void ForceRespawn(Waypoint wp)
	{
		if (rigidbody.isKinematic)
		{
			return;
		}
		
		if (!recovering)
		{				
			position.previousWaypoint = wp;
			position.currentWaypoint = wp.next;
			StartCoroutine("ForceRecover");
		}
	}
	
	void Respawn()
	{
		if (rigidbody.isKinematic)
		{
			return;
		}		
		
		if (position.previousWaypoint)
		{
			// The car is placed 3 units above the waypoint with its velocities zeroed and faces
			// along the waypoint; with no previous waypoint it is not moved, but OnRespawn is
			// still sent.
			rigidbody.position = position.previousWaypoint.transform.position + Vector3.up * 3.0f;
			rigidbody.velocity *= 0.0f;
			rigidbody.angularVelocity *= 0.0f;
			transform.forward = position.previousWaypoint.transform.forward;
		}
		
		SendMessage("OnRespawn", SendMessageOptions.DontRequireReceiver);
	}
	
	IEnumerator RecoverCrash()
	{		
		recovering = true;
		Timer t = new Timer(respawnTimeout);
		
		// Checked every frame; the loop ends early once the car is no longer crashed, and a
		// respawn is forced only if the car is still crashed when it ends.
		while (t)
		{
			if (!position.crashed)
			{
				break;
			}
			
			yield return null;
		}
		
		if (position.crashed)
		{
			// Waiting for ForceRecover keeps recovering true until the respawn has finished.
			yield return StartCoroutine("ForceRecover");
		}
		
		recovering = false;
	}
	
	IEnumerator ForceRecover()
	{
		recovering = true;
		respawning = true;
		
		// Only the player's screen fades, and only the fade-out is waited on; AI cars respawn at
		// once, and the flags clear while the fade-in is still running.
		if (vehicleSetup.controlType == CarControlType.Player)
		{
			yield return Fader.FadeOut(1.0f);
		}
		
		Respawn();
		
		if (vehicleSetup.controlType == CarControlType.Player)
		{
			Fader.FadeIn(1.0f);
		}
		
		recovering = false;
		respawning = false;
		yield return null;
	}
	
	public void Jump()
	{
		if (!RacePhase.inProgress)
		{
			return;
		}
		
		if (jumping || !position.mostlyGrounded)
		{
			return;
		}
		
		// A jump still easing the body back after its landing gives way to the new one.
		StopCoroutine("JumpImpl");
		StartCoroutine("JumpImpl");
	}
	
	IEnumerator JumpImpl()
	{
		jumping = true;
		
		//The jump buildup - squishes down the body mesh a bit
		Timer timer = new Timer(jumpBuildupTime);
		Vector3 targetPos = bodyGraphicPosition - bodyGraphic.transform.up * jumpSag;
		
		while (timer)
		{
			// The blend factor comes from timer.progress, so the body closes more of the remaining
			// gap toward the sag target as the buildup runs.
			bodyGraphic.transform.localPosition = Vector3.Lerp(bodyGraphic.transform.localPosition, targetPos, timer.progress);
			yield return null;
		}
		
		if (jumpSound != null)
		{
			jumpSound.PlayOnce(gameObject); 
		}
		
		// While the car rises, the body is held at half the sag.
		targetPos = bodyGraphicPosition - bodyGraphic.transform.up * jumpSag * 0.5f;
		
		//Traction and suspension go off so we don't fall back
		tractionActive = false;
		suspensionActive = false;
		
		//We apply the force while we're not on ground.
		Rigidbody rb = GetComponentInChildren<Rigidbody>();
		
		// Velocity is changed directly and does not depend on mass: a jumpForce of 8 adds 8
		// units/s along the car's up axis.
		rb.velocity += transform.up * jumpForce;
		
		RacePosition rc = GetComponent<RacePosition>();
		
		//We have to wait first until we're not grounded
		while (rc.grounded)
		{
			yield return null;
		}
		
		//or we might emit the landSound as soon as we left the ground
		while (!rc.grounded)
		{
			if (rb.velocity.y > 0.0f)
			{
				bodyGraphic.transform.localPosition = Vector3.Lerp(bodyGraphic.transform.localPosition, targetPos, Time.deltaTime * 8.0f);
			}
			
			// Polling at the physics step matches the rate at which the wheels update grounded.
			yield return new WaitForFixedUpdate();
		}
		
		//Enable traction and suspension back after we landed
		tractionActive = true;
		suspensionActive = true;
				
		// Cleared at landing, so a new jump can start while the body is still easing back.
		jumping = false;
		if (landSound != null)
		{
			landSound.PlayOnce(gameObject);  
		}
		
		// This easing runs until the car leaves the ground again, so this coroutine can still be
		// alive when Jump is next called.
		while (rc.grounded)
		{
			bodyGraphic.transform.localPosition = Vector3.Lerp(bodyGraphic.transform.localPosition, bodyGraphicPosition, Time.deltaTime * 3.0f);
			yield return null;
		}
	}
	
	/// <summary>
	/// Impact, MissileHit and Jolt all start Slip with the given power; Impact also plays the crash
	/// sound, and the other two show the toast effect.
	/// </summary>
	void Impact (float power)
	{
		carEffects.PlayCrashSound();
		StartCoroutine("Slip", power);
	}
	
	void MissileHit(float power)
	{
		StartCoroutine("Slip", power);	
		carEffects.ShowToastEffect();
	}

	void Jolt(float power)
	{
		StartCoroutine("Slip", power);	
		carEffects.ShowToastEffect();
	}

	bool slippingCr = false;
	
	public IEnumerator Slip(float power)
	{	
		// The rubber-band factor scales down the power: power 100 at factor 0.3 gives 70. Above
		// 0.5 there is no slip at all.
		power *= (1.0f - rubberBandFactor);
		
		if (rubberBandFactor > 0.5f)
		{
			yield break;
		}
		
		// Only one slip runs at a time; hits that come in during it are dropped, not queued.
		if (slippingCr)
		{
			yield break;
		}
		
		slippingCr = true;
		// Angular drag is zeroed for the duration so the spin is not damped, and the old value is
		// put back afterwards.
		float store = rigidbody.angularDrag;
		
		float sign = Random.value > 0.5f ? -1.0f : 1.0f;
		
		tractionActive = false;
		
		rigidbody.angularDrag = 0.0f;
		// The torque is applied once, around the world Y axis, in a random direction.
		rigidbody.AddTorque(0.0f, sign * power, 0.0f);
		
		yield return new WaitForSeconds(slipDuration);
		
		tractionActive = true;
		rigidbody.angularDrag = store;
		slippingCr = false;
	}
}
