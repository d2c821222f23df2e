/*
 * Holds separate player and AI tuning and, in every Update, sets currentSettings to the one that
 * matches controlType; wheels and controls read it each time they need it. ConfigureAs sets the
 * tag and waypoint leniency for the type, places the car at a start location and gives it a small
 * forward velocity. When the object is selected, editor gizmos draw its velocity and, per axle,
 * the wheel radii and suspension ranges.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VehicleSetup : MonoBehaviour 
{
	public VehicleSettings playerSettings = new VehicleSettings();
	public VehicleSettings AISettings = new VehicleSettings();
	
	public bool showDebug = false;
	public CarControlType controlType;
	
	[HideInInspector]
	public VehicleSettings currentSettings;
	
	#region Wheel impl
	
	private WheelSettings _wheelSettings;
	private EngineSettings _engineSettings;
	private SteeringSettings _steeringSettings;
	
	#endregion
	
	#region Position impl
	private bool _initialized;
	private bool _isOnPodium;
	
	public bool isOnPodium
	{
		get
		{
			return _isOnPodium;
		}
	}
	
	public bool initialized
	{
		get
		{
			return _initialized;
		}
	}
	
	/// <summary>
	/// Each StartLocation is sorted into podium spots, the player start (the last one found wins)
	/// and other spots; podium spots and tagged objects without a StartPosition also go into the
	/// other spots.
	/// </summary>
	void SetStartPosition()
	{		
		GameObject startingPosition = null;
		GameObject[] startLocations = GameObject.FindGameObjectsWithTag("StartLocation");
		
		List<GameObject> otherSpots = new List<GameObject>();
		List<StartPosition> podiums = new List<StartPosition>();

		foreach (GameObject go in startLocations)
		{
			StartPosition p = go.GetComponent<StartPosition>();
			
			if (p != null && p.type == StartPositionType.podium)
			{
				podiums.Add(p);
			}

			if (p != null && p.type == StartPositionType.player)
			{
				startingPosition = p.gameObject;
			}
			else
			{
				otherSpots.Add(go);
			}
		}

		//Find me any available podium spots, if any
		GameObject spot = null;
		
		// If any podium exists, the car takes the podium whose rank matches its standing (the last
		// match wins); isOnPodium is set even when no rank matches.
		if (podiums.Count > 0)
		{
			//Are we the one to find our rank?
			CarInterface ci = GetComponent<CarInterface>();
		
			foreach (StartPosition p in podiums)
			{
				if (p.rank == Levels.standings.GetRank(ci.vehicleID))
				{
					spot = p.gameObject;
				}
			}
			
			_isOnPodium = true;
			StartCoroutine("WaitAndFreeze");
		}
		
		// Without a podium match, a car tagged Player takes the player start, and any other car
		// takes a random other spot, which can be a podium.
		if (spot == null)
		{
			if (gameObject.tag == "Player" && startingPosition != null)
			{
				spot = startingPosition;
			}
			else if (otherSpots.Count > 0)
			{
				spot = Utils.PickRandom(otherSpots);
			}
		}
		
		if (spot != null)
		{
			// Destroy takes effect at the end of the frame, so the tag is cleared first to hide
			// the spot from other cars searching in the same frame.
			spot.tag = string.Empty;
			transform.position = spot.transform.position;
			transform.rotation = spot.transform.rotation;
			Destroy(spot);
		}
		
		// Set even when no spot was found and the car did not move.
		_initialized = true;
	}
	
	IEnumerator WaitAndFreeze()
	{		
		Rigidbody rb = GetComponent<Rigidbody>();
		
		if (rb.isKinematic)
		{
			Debug.Log("IsKinematic mofo!");
		}

		yield break;
	}	
	
	#endregion
		
	/// <summary>
	/// The tag must be set before SetStartPosition, which checks for "Player" to choose the player
	/// start.
	/// </summary>
	public void ConfigureAs(CarControlType type)
	{
		controlType = type;
		
		switch (controlType)
		{
			case CarControlType.AI:
				gameObject.tag = "Racer";
				GetComponent<RacePosition>().lenientWaypoints = false;
				GetComponent<CarEffects>().speedEmitter = null;
				break;
			
			case CarControlType.Player:
				gameObject.tag = "Player";
				GetComponent<RacePosition>().lenientWaypoints = true;
				break;
		}
		
		//Shared stuff
		SetStartPosition();
		
		rigidbody.velocity = transform.forward * 0.2f;
	}
	
	void Update()
	{
		// Chosen again every frame, so a change to controlType takes effect on the next Update.
		currentSettings = controlType == CarControlType.Player ? playerSettings : AISettings;
	}

	#region Gizmos
	List<WheelControl> frontWheels;
	List<WheelControl> rearWheels;

	/// <summary>
	/// Rebuilt on every gizmo draw; wheels at any other location are left out of both lists.
	/// </summary>
	void GetWheels()
	{
		WheelControl[] wheels = GetComponentsInChildren<WheelControl>();
		
		frontWheels = new List<WheelControl>();
		rearWheels = new List<WheelControl>();
		
		foreach (WheelControl wheel in wheels)
		{
			if (wheel.location == WheelLocation.front)
			{
				frontWheels.Add(wheel);
			}
			
			if (wheel.location == WheelLocation.rear)
			{
				rearWheels.Add(wheel);
			}
		}
	}
	
	void OnDrawGizmosSelected()
	{
		Rigidbody rigidbody = GetComponentInChildren<Rigidbody>();
		
		if (!rigidbody)
		{
			return;
		}
		
		Gizmos.color = Color.red;
		Gizmos.DrawLine(transform.position, transform.position + rigidbody.velocity);

		// Chosen here instead of using currentSettings, because Update, which sets it, does not
		// run in the editor outside play mode.
		VehicleSettings settings = controlType == CarControlType.Player ? playerSettings : AISettings;
		
		AxleSettings axleSettings = settings.axleSettings;
		
		WheelSettings frontSettings = axleSettings.frontAxle;
		WheelSettings rearSettings = axleSettings.rearAxle;
		
		GetWheels();

		DrawWheelGizmos(frontWheels, frontSettings);
		DrawWheelGizmos(rearWheels, rearSettings);

	}
	
	void DrawWheelGizmos(List<WheelControl> wheels, WheelSettings settings)
	{		
		foreach (WheelControl w in wheels)
		{
			float sphereSize = settings.wheelRadius;
			// Uses the wheel's graphic when one is set, and the wheel's own position otherwise.
			Vector3 pos = w.graphic != null ? w.graphic.transform.position : w.transform.position;
			
			Gizmos.color = Color.cyan;
			Gizmos.DrawLine(pos, pos + transform.TransformDirection(Vector3.down) * sphereSize);
			
			Gizmos.DrawLine(pos, pos + transform.TransformDirection(Vector3.right) * 0.1f);
			Gizmos.DrawWireSphere(pos, sphereSize);
			
			Gizmos.color = Color.red;
			// The red line runs from the wheel's origin for the suspension range.
			Gizmos.DrawLine(w.transform.position, w.transform.position + w.transform.TransformDirection(Vector3.down) * settings.suspensionRange);
		}
	}


	#endregion
}
