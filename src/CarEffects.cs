/*
 * Drives one vehicle's sound and visual feedback from its wheels, engine and race state. Awake and
 * Start cache sibling components and tagged scene objects. If no object is tagged
 * SkidmarkGenerator, the component disables itself, so Update never runs. Each Update walks the
 * wheels to collect slip and suspension flags, skidmarks, terrain and splash effects and
 * underwater drag, then eases the engine pitch. Slip and suspension sounds, speed stripes, honks
 * and boost flames follow only while RacePhase.inProgress. Overlapping sounds are limited by
 * keeping the AudioSource each play returns and by coroutines that clear flags after a delay.
 */
using UnityEngine;
using System.Collections;

public class CarEffects : MonoBehaviour 
{	
	private VehicleControls controls;
	private VehicleSetup setup;
	private RacePosition racePosition;
	
	public float[] baseFactor = new float[] {1.5f, 1.4f, 1.3f, 1.2f, 1.1f};
	
	public float AIActivationThreshold = 100f;
	
	public float slipSoundThreshold = 0.8f; // minimum slip required to play a slip sound
	public float maxEnginePitch = 2f;
	public float minEnginePitch = 0.3f;
	public float suspensionSoundTrigger = 0.05f;
	public float basePitchMultiply = 1f;
	
	public float pitchRise = 54f;
	
	public float chanceAtHonk = 0.5f;
	public float honkCooldownDuration = 5f;
	
	/// <summary>
	/// Seconds between a wheel starting to slip and the skid sound playing; if slipping stops
	/// first, CheckSlipSound stops the coroutine and no sound plays.
	/// </summary>
	public float slipSoundTriggerTime = 0.15f;

	/// <summary>
	/// Ground-speed band over which speed stripes fade in; with 30 and 40, a speed of 35 gives
	/// DoSpeedEffect a factor of 0.5.
	/// </summary>
	public float speedEffectStart = 30f;
	public float speedEffectEnd = 40f;
	public float fovGrow = 20f;

	public ToastEffect toastEffect;

	public bool slipping = false;

	/// <summary>
	/// Slip above which skidmarks are drawn; it is lower than slipSoundThreshold by default, so
	/// marks can appear without the skid sound.
	/// </summary>
	public float slipVisualThreshold = 0.7f;
	/// <summary>
	/// Seconds OnGoo keeps skidmarks drawn in the goo colour on every grounded wheel, whatever its
	/// slip.
	/// </summary>
	public float gooSkidTime = 3f;
	public Color baseSlipColor = new Color(0f, 0f, 0f, 0.5f);

    public ParticleEmitter speedEmitter;
    private Color gooColor;

	public string engineSoundID = "engine";
	public string suspensionSoundID = "suspension";
	public string slipSoundID = "carskid";
	public string honkSoundID = "honk_buggy";
	public string smirkSoundID = "smirkspongebob";
	public string[] crashSounds = new string[] {
		"crash1",
		"crash2"
	};
	
	/// <summary>
	/// Clips fetched by ID in Start; the matching AudioSources below hold the last playback, and a
	/// non-null source is treated as still playing.
	/// </summary>
	private ManagedClip engineSound;
	private ManagedClip suspensionSound;
	private ManagedClip slipSound;
	private ManagedClip honkSound;
	private ManagedClip smirkSound;
	
	private AudioSource engineSoundSource;
	private AudioSource suspensionSoundSource;
	private AudioSource slipSoundSource;
	private AudioSource smirkSoundSource;
	
	private SkidmarkGenerator skidMaker;
	
	public ParticleEmitter[] emitters;
	
	/// <summary>
	/// Set when a skid sound is scheduled and cleared by CheckSlipSound once slipSoundSource is
	/// null again, so only one skid sound is pending or playing at a time.
	/// </summary>
	private bool slipSoundInProgress = false;
	
	/// <summary>
	/// Ceiling for roarPitch, picked at random from 1.2 to 1.6 each time Roar starts.
	/// </summary>
	private float pitchAim = 1f;

	private float roarPitch = 0;
	private float roarInput = 0;
	
	private bool honkCooling = false;

	private bool doneFading = true;
	private bool following = false;
	private bool showStripes = false;
	private bool isGooing = false;

	/// <summary>
	/// Drag captured in Awake; Update lerps between this and 25 times this value by wheel depth
	/// under water.
	/// </summary>
	private float regularDrag;
	
	private ParticleRenderer speedRenderer;
	
	/// <summary>
	/// Ensures OnRaceStart runs once, on the first Update where the race is in progress.
	/// </summary>
	private bool raceStarted = false;
	
	/// <summary>
	/// Rank from the previous frame; rank 1 is first, so a drop in this number means the car
	/// overtook someone.
	/// </summary>
	private int previousPosition = 1;

	private CameraControl cameraControl;
	
	private BoostFlame[] boostFlames;

	private WheelControl[] wheels;
	private Engine engine;
	private Rigidbody rb;

	private VelocityTracker velocityTracker;
	private WaterBob water;
	private TerrainInformation terrainInfo;

	void Awake () 
	{
		setup = GetComponent<VehicleSetup>();
		controls = GetComponent<VehicleControls>();
		racePosition = GetComponent<RacePosition>();
		wheels = GetComponentsInChildren<WheelControl>();
		boostFlames = GetComponentsInChildren<BoostFlame>();
		engine = GetComponent<Engine>();
		rb = GetComponent<Rigidbody>();
		// Read here, before Update has changed drag, so the underwater blend always returns to the
		// vehicle's own value.
		regularDrag = rb.drag;

		if (Camera.main != null)
			cameraControl = Camera.main.GetComponent<CameraControl>();

        if (speedEmitter)
        {
            speedRenderer = speedEmitter.gameObject.GetComponent<ParticleRenderer>();
        }
		
		velocityTracker = new VelocityTracker(transform);
	}

	void OnCollisionEnter(Collision collision)
	{
		// Only impacts faster than 15 units/s against layers other than Surface, Offroad and Road
		// make a crash sound, so driving over the ground stays silent; the sound plays at the
		// first contact point.
		if (collision.relativeVelocity.magnitude > 15f && collision.collider.gameObject.layer != LayerMask.NameToLayer("Surface") 
			&& collision.collider.gameObject.layer != LayerMask.NameToLayer("Offroad") 
			&& collision.collider.gameObject.layer != LayerMask.NameToLayer("Road"))
		{
			ManagedClip clip = ManagedAudio.GetClip(Utils.PickRandom(crashSounds));
			Vector3 pos = collision.contacts[0].point;
			clip.PlayOnce(pos);
		}
	}
	
	public void PlayCrashSound()
	{
		// Plays the same random crash sound, attached to this object rather than at a contact
		// point.
		ManagedAudio.GetClip(Utils.PickRandom(crashSounds)).PlayOnce(gameObject);
	}
	
	void Start () 
	{
		GameObject skidObj = GameObject.FindWithTag("SkidmarkGenerator");
		if (skidObj == null)
		{
			// Without a skidmark generator the component turns itself off, which also skips
			// loading every clip below.
			enabled = false;
			return;
		}
		skidMaker = skidObj.GetComponent<SkidmarkGenerator>();

		engineSound = ManagedAudio.GetClip(engineSoundID);
		// StartEngineSound waits a random 0 to 0.5 s, which staggers the engine loops of cars
		// spawned on the same frame.
		StartCoroutine("StartEngineSound");
	
		slipSound = ManagedAudio.GetClip(slipSoundID);
		suspensionSound = ManagedAudio.GetClip(suspensionSoundID);
		honkSound = ManagedAudio.GetClip(honkSoundID);
		smirkSound = ManagedAudio.GetClip(smirkSoundID);

		GameObject waterObj = GameObject.FindWithTag("InteractiveWater");
		if (waterObj)
		{
			water = waterObj.GetComponent<WaterBob>();
		}

		GameObject terrainInfoObj = GameObject.FindWithTag("TerrainInformation");
		if (terrainInfoObj)
		{
			terrainInfo = terrainInfoObj.GetComponent<TerrainInformation>();
		}
	}

	void Smirk(SmirkType smirkType)
	{
		// Only one smirk plays at a time. If smirkSound is null, smirkSoundSource stays null and
		// the HUD popup still shows.
		if (smirkSoundSource != null)
			return;

		if (smirkSound != null)
			smirkSoundSource = smirkSound.PlayOnce(gameObject);

		if (setup.controlType == CarControlType.Player)
		{
			// Only the player's car shows a HUD popup, labelled with the enum name of the smirk
			// type.
			GameObject.FindGameObjectWithTag("HUD").GetComponent<HUDGUI>().Popup(smirkType.ToString());
		}
	}

	void Smirk()
	{
		Smirk(SmirkType.generic);
	}

	IEnumerator StartEngineSound()
	{
		yield return new WaitForSeconds(Random.Range(0f, 0.5f));
		engineSoundSource = engineSound.PlayLooping(gameObject);
		// The first call, with both arguments zero, silences the new loop so the second call can
		// fade it in.
		engineSound.channel.FadeSingleSource(engineSound, engineSoundSource, 0f, 0f);
		engineSound.channel.FadeSingleSource(engineSound, engineSoundSource, 0.5f, 1f);		
	}
	
	/// <summary>
	/// While roarInput is non-zero, pitch creeps toward input times 10, capped at pitchAim. At 60
	/// fps the lerp factor is about 0.0012 per frame, so the rise is slow. Once input returns to
	/// zero, pitch eases back toward minEnginePitch, stops within 0.1 of it, and resets to 0.
	/// </summary>
	IEnumerator Roar()
	{
		pitchAim = Random.Range(1.2f, 1.6f);
		
		while (roarInput != 0)
		{
			float input = Mathf.Max(0, roarInput);
			roarPitch = Mathf.Min(Mathf.Lerp(roarPitch, input * 10, Time.deltaTime * 0.07f), pitchAim);
			yield return 1;
		}
		
		while (roarPitch > minEnginePitch + 0.1f)
		{
			roarPitch = Mathf.Min(Mathf.Lerp(roarPitch, minEnginePitch, Time.deltaTime * 2f), pitchAim);
			yield return 1;
		}
		
		roarPitch = 0;
	}
	
	float CalculateEnginePitch()
	{
		float motorSpeed = controls.motorSpeed;
		float maxMotorSpeed = setup.currentSettings.engineSettings.maxMotorSpeed;
		
		// At half of maxMotorSpeed the factor is 0.5, giving pitch 1.5; negative motorSpeed in
		// reverse gives a pitch below 1.
		float factor = motorSpeed/maxMotorSpeed;
		
		return 1 + factor;
	}

	void OnGameStart()
	{
		foreach (ParticleEmitter emitter in emitters)
		{
			// Emitters in the emitters array start emitting here, with particle lifetimes between
			// 1 and 1.5 seconds.
			emitter.emit = true;
			emitter.minEnergy = 1f;
			emitter.maxEnergy = 1.5f;
		}
	}

	public void ShowToastEffect()
	{
		toastEffect.StartToast();
	}

	void DoSpeedEffect()
	{
		// Example: at 32 units/s with the 30 to 40 band, the factor is 0.2 and the stripe alpha
		// becomes 0.14. Speeds outside the band clamp to 0 or 1.
		float factor = Mathf.Clamp01((velocityTracker.velocity.magnitude - speedEffectStart)/(speedEffectEnd - speedEffectStart));

		Camera camera = Camera.main;

		// Needs cameraControl, which Awake only finds when a main camera exists. Stripes show only
		// while the camera follows the player and is not crossfading.
		doneFading = !cameraControl.crossfading;
		following = cameraControl.currentScript is CameraFollowPlayer;

		if (doneFading && following)
		{
			showStripes = true;
		}
		else if (!doneFading || !following)
		{
			showStripes = false;
		}

		// AI cars never show stripes, so only the player's car drives the shared camera stripes.
		if (factor == 0f || setup.controlType == CarControlType.AI)
		{
			speedEmitter.emit = false;
            speedRenderer.enabled = false;
		}
		else
		{
			Color c = Utils.GetColor(speedEmitter.GetComponent<ParticleRenderer>().material);
			c.a = factor * 0.7f;
			Utils.SetColor(speedEmitter.GetComponent<ParticleRenderer>().material, c);
			
			// Points the emitter along the camera-to-emitter line so the stripes stream away from
			// the viewer.
			speedEmitter.transform.forward = speedEmitter.transform.position - camera.transform.position;
			
			speedEmitter.emit = showStripes;
            speedRenderer.enabled = showStripes;
		}

		if (following)
		{
			CameraFollowPlayer follow = (CameraFollowPlayer)cameraControl.currentScript;

			// The same factor sets the follow camera's distance, so the camera moves with speed
			// even when stripes are hidden.
			follow.distanceFactor = factor;
		}
	}
	
	void CheckSlipSound(bool newSlip)
	{
		// The coroutine is started or stopped only when the slip state changes, not every frame.
		if (newSlip != slipping)
		{
			slipping = newSlip;

			if (slipping)
			{
				StartCoroutine("PlaySlipSound");
			}
			else
			{
				StopCoroutine("PlaySlipSound");
			}
		}

		if (slipSoundInProgress && slipSoundSource == null)
		{
			slipSoundInProgress = false;
		}
	}
	
	IEnumerator PlaySlipSound()
	{
		// A skid sound already pending or playing blocks a new one until CheckSlipSound clears the
		// flag.
		if (slipSoundInProgress)
			yield break;

		slipSoundInProgress = true;
		yield return new WaitForSeconds(slipSoundTriggerTime);
		slipSoundSource = slipSound.PlayOnce(gameObject);
	}
	
	void PlaySuspensionSound()
	{
		// Skipped while the previous suspension sound's source still exists.
		if (suspensionSoundSource != null)
			return;
		suspensionSoundSource = suspensionSound.PlayOnce(gameObject);
	}
	
	void CheckHonk()
	{
		if (honkCooling == true)
			return;
			
		// With chanceAtHonk 0.5, half of the eligible overtakes honk. Each honk blocks further
		// honks for honkCooldownDuration seconds.
		if (Random.value <= chanceAtHonk)
		{
			honkSound.PlayOnce(gameObject);
			StartCoroutine("HonkCooldown");
		}
	}
	
	IEnumerator HonkCooldown()
	{
		honkCooling = true;
		yield return new WaitForSeconds(honkCooldownDuration);
		honkCooling = false;
	}
	
	void OnRaceStart()
	{
		raceStarted = true;

		// Raises the engine fade for the race, and the honk cooldown keeps AI cars from honking
		// right at the start.
		engineSound.channel.FadeSingleSource(engineSound, engineSoundSource, 1f, 0.5f);
	
		StartCoroutine("HonkCooldown");
	}

	/// <summary>
	/// Must be started as a coroutine. If calls overlap, the first to finish clears isGooing and
	/// ends the goo marks early.
	/// </summary>
	IEnumerator OnGoo(Color c)
	{
		gooColor = c;
		isGooing = true;

		yield return new WaitForSeconds(gooSkidTime);

		isGooing = false;
	}
	
	void BoostEffect(bool on)
	{
		foreach (BoostFlame bf in boostFlames)
		{
			// Flames only get a target power of 0 or 1; each BoostFlame uses targetPower itself.
			bf.targetPower = on ? 1 : 0;
		}
	}
	
	void Update()
	{
		if (RacePhase.inProgress && !raceStarted)
			OnRaceStart();
		
		bool newSlip = false;
		bool newSuspSound = false;
		// Starts at negative infinity, so when no wheel is under water the clamp below gives 0 and
		// drag returns to regularDrag.
		float highestDepth = float.NegativeInfinity;

		foreach (WheelControl wheel in wheels)
		{
			if (wheel.grounded)
			{
				if (wheel.slipping > slipSoundThreshold)
				{
					newSlip = true;
				}

				// Goo forces a skidmark on every grounded wheel, even without slip.
				if (wheel.slipping > slipVisualThreshold || isGooing)
				{
					skidMaker.AddSkidmarkPoint(wheel, isGooing ? gooColor : baseSlipColor, wheel.contactPoint, wheel.transform.forward, wheel.contactNormal, 0.3f);
				}

				if (terrainInfo != null)
				{
					float[] coords = terrainInfo.TerrainCoordinate(wheel.contactPoint);

					foreach (WheelTerrainEffect wte in wheel.terrainEffects)
					{
						wte.SetEffectData(coords, velocityTracker.velocity);
					}
				}

				//AWESOME SPLASHES!

				if (water && wheel.waterSplashEffect != null)
				{
					// Positive depth means the contact point is below the water level; the deepest
					// wheel sets the drag blend.
					float depth = water.waterLevel - wheel.contactPoint.y;

					if (depth > 0)
					{	
						wheel.waterSplashEffect.OnEnterWater(velocityTracker.velocity);
						if (depth > highestDepth)
						{
							highestDepth = depth;
						}
					}
					else
					{
						wheel.waterSplashEffect.OnExitWater();
						// Drag is reset here too, but the blend after the loop overwrites it every
						// frame.
						rb.drag = regularDrag;
					}
				}
			}
			else
			{
				if (water && wheel.waterSplashEffect != null)
				{
					wheel.waterSplashEffect.OnExitWater();
				}

				foreach (WheelTerrainEffect wte in wheel.terrainEffects)
				{
					wte.DisableEffect();
				}
			}
			
			// Checked for grounded and airborne wheels alike; a compression change below the
			// negative trigger counts as a suspension hit.
			if (wheel.compressionDifference < -suspensionSoundTrigger)
			{
				newSuspSound = true;
			}
		}

		// Depth is clamped to 0..1 before easing, so depths of 1 or more give the full 25-times
		// drag.
		float t = EasingFunction.easeInOut.Ease(Mathf.Clamp(highestDepth, 0f, 1f));		
		rb.drag = Mathf.Lerp(regularDrag, regularDrag * 25f, t);

		if (engineSoundSource != null)
			engineSoundSource.pitch = Mathf.Lerp(engineSoundSource.pitch, CalculateEnginePitch(), Time.deltaTime * 15f);
		
		// Everything below runs only during the race.
		if (!RacePhase.inProgress)
			return;
		
		CheckSlipSound (newSlip);
		
		if (newSuspSound)
		{
			PlaySuspensionSound();
		}

		if (speedEmitter)
			DoSpeedEffect();

		// Only AI cars roll for a honk, and only on a frame where their rank improves, for example
		// from 3 to 2.
		if (previousPosition > racePosition.currentRank && RacePhase.inProgress && setup.controlType == CarControlType.AI)
		{
			CheckHonk ();
		}
		previousPosition = racePosition.currentRank;
		
		BoostEffect(engine.boost);
	}
}
