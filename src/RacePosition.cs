using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Follows a car around the course: the waypoints it passes in order, its laps and its rank
/// among the racers, where it is on the track curve, ground contact and crashes.
/// </summary>
public class RacePosition : MonoBehaviour
{
	//the player may skip one waypoint; set by VehicleSetup.ConfigureAs
	public bool lenientWaypoints = false;
	
	//other cars closer than this are nearby
	public float nearbyRadius = 30.0f;
	
	//seconds upside down, or pressing on without moving, before the car counts as crashed
	public float upsideDownTime = 1.0f;
	public float stuckTime = 3.0f;
	public float stuckSpeed = 2.0f;
	
	//samples per curve segment when finding the car on the curve
	public int curveSamples = 8;
	
	[HideInInspector]
	public Waypoint previousWaypoint;
	[HideInInspector]
	public Waypoint currentWaypoint;
	
	private int _currentRank = 1;
	public int currentRank
	{
		get
		{
			return _currentRank;
		}
	}
	
	private int _currentLap = 1;
	public int currentLap
	{
		get
		{
			return _currentLap;
		}
	}
	
	private Curve _activeCurve;
	public Curve activeCurve
	{
		get
		{
			return _activeCurve;
		}
	}
	
	private float _curveTime;
	public float curveTime
	{
		get
		{
			return _curveTime;
		}
	}
	
	private Vector3 _roadDirection = Vector3.forward;
	public Vector3 roadDirection
	{
		get
		{
			return _roadDirection;
		}
	}
	
	public bool grounded
	{
		get
		{
			return engine.grounded;
		}
	}
	
	// At least half of the wheels touched the ground in the last physics step; true until the
	// wheels first report.
	private bool _mostlyGrounded = true;
	public bool mostlyGrounded
	{
		get
		{
			return _mostlyGrounded;
		}
	}
	
	public bool crashed
	{
		get
		{
			return upsideDownFor > upsideDownTime || stuckFor > stuckTime;
		}
	}
	
	VehicleControls controls;
	Engine engine;
	List<WheelControl> wheels;
	RacePhase race;
	
	// Waypoints passed since the start, and laps done; both stop counting at the finish.
	int passes;
	int lapsDone;
	float lastPassTime;
	bool crossedStart;
	bool raceFinished;
	
	float upsideDownFor;
	float stuckFor;
	
	void Awake()
	{
		controls = GetComponent<VehicleControls>();
		engine = GetComponent<Engine>();
		wheels = new List<WheelControl>(GetComponentsInChildren<WheelControl>());
	}
	
	/// <summary>
	/// The cars start behind the start line: it is the first waypoint to pass, and crossing it the
	/// first time starts lap 1 rather than completing a lap.
	/// </summary>
	void Start()
	{
		GameObject raceObj = GameObject.FindWithTag("Race");
		
		if (raceObj)
		{
			race = raceObj.GetComponent<RacePhase>();
		}
		
		_activeCurve = (Curve)FindObjectOfType(typeof(Curve));
		currentWaypoint = Waypoint.FindStart();
		
		if (currentWaypoint != null)
		{
			previousWaypoint = currentWaypoint.previous;
		}
	}
	
	void Update()
	{
		UpdateCrash();
		
		if (currentWaypoint == null)
		{
			return;
		}
		
		_activeCurve.ClosestPointOnCurve(transform.position, curveSamples, out _curveTime);
		_roadDirection = _activeCurve.Derivative(_curveTime).normalized;
		
		int rank = 1;
		
		foreach (RacePosition other in GetOtherCars())
		{
			if (other.IsAheadOf(this))
			{
				rank++;
			}
		}
		
		_currentRank = rank;
	}
	
	void FixedUpdate()
	{
		int count = 0;
		
		foreach (WheelControl w in wheels)
		{
			if (w.grounded)
			{
				count++;
			}
		}
		
		_mostlyGrounded = wheels.Count > 0 && count * 2 >= wheels.Count;
	}
	
	void UpdateCrash()
	{
		if (transform.up.y < 0.3f && !mostlyGrounded)
		{
			upsideDownFor += Time.deltaTime;
		}
		else
		{
			upsideDownFor = 0.0f;
		}
		
		if (RacePhase.inProgress && !rigidbody.isKinematic && Mathf.Abs(controls.motorInput) > 0.1f && rigidbody.velocity.magnitude < stuckSpeed)
		{
			stuckFor += Time.deltaTime;
		}
		else
		{
			stuckFor = 0.0f;
		}
	}
	
	void OnRespawn()
	{
		upsideDownFor = 0.0f;
		stuckFor = 0.0f;
	}
	
	void OnTriggerEnter(Collider other)
	{
		Waypoint wp = other.GetComponent<Waypoint>();
		
		if (wp == null || currentWaypoint == null || !controls.canTriggerWaypoints)
		{
			return;
		}
		
		if (wp == currentWaypoint)
		{
			Pass(wp);
		}
		else if (lenientWaypoints && wp == currentWaypoint.next)
		{
			// The skipped waypoint counts as passed.
			Pass(currentWaypoint);
			Pass(wp);
		}
	}
	
	void Pass(Waypoint wp)
	{
		previousWaypoint = wp;
		currentWaypoint = wp.next;
		
		if (raceFinished)
		{
			return;
		}
		
		passes++;
		lastPassTime = Time.time;
		
		if (wp.isStart)
		{
			if (crossedStart)
			{
				lapsDone++;
				raceFinished = lapsDone >= race.laps;
				_currentLap = Mathf.Min(lapsDone + 1, race.laps);
				race.LapCompleted(this);
			}
			
			crossedStart = true;
		}
	}
	
	float DistanceToWaypoint()
	{
		return Vector3.Distance(transform.position, currentWaypoint.transform.position);
	}
	
	// More waypoints passed is ahead; between finished cars the earlier finish; else nearer the next waypoint.
	bool IsAheadOf(RacePosition other)
	{
		if (passes != other.passes)
		{
			return passes > other.passes;
		}
		
		if (raceFinished && other.raceFinished)
		{
			return lastPassTime < other.lastPassTime;
		}
		
		float mine = DistanceToWaypoint();
		float theirs = other.DistanceToWaypoint();
		
		// Side by side on the grid the distances match: the earlier made car goes first, so no
		// two racers share a rank.
		if (mine == theirs)
		{
			return GetInstanceID() < other.GetInstanceID();
		}
		
		return mine < theirs;
	}
	
	public List<RacePosition> GetOtherCars()
	{
		List<RacePosition> others = new List<RacePosition>();
		
		foreach (RacePosition rp in FindObjectsOfType(typeof(RacePosition)))
		{
			if (rp != this)
			{
				others.Add(rp);
			}
		}
		
		return others;
	}
	
	public List<RacePosition> GetNearbyCars()
	{
		List<RacePosition> nearby = new List<RacePosition>();
		
		foreach (RacePosition rp in GetOtherCars())
		{
			if (GetDistanceToCar(rp) < nearbyRadius)
			{
				nearby.Add(rp);
			}
		}
		
		return nearby;
	}
	
	// The racer ranked just ahead of this one; null for the leader.
	public RacePosition GetNextOpponent()
	{
		RacePosition next = null;
		
		foreach (RacePosition rp in GetOtherCars())
		{
			if (rp.currentRank < currentRank && (next == null || rp.currentRank > next.currentRank))
			{
				next = rp;
			}
		}
		
		return next;
	}
	
	public float GetDistanceToCar(RacePosition other)
	{
		return Vector3.Distance(transform.position, other.transform.position);
	}
}
