using UnityEngine;
using System.Collections;

/// <summary>
/// Drives an AI kart along the track curve: steers toward a point lookAhead units ahead, eases off
/// the throttle while steering and brakes when the road brakeLookAhead units ahead turns sharply.
/// A held item is used after a random wait, once the item's AICondition holds. Acts only on cars
/// configured as AI.
/// </summary>
public class AIDriver : DriverInput
{
	public float lookAhead = 12.0f;
	
	//the angle to the aim point that gives full steering
	public float fullSteerAngle = 30.0f;
	
	//throttle at full steering
	public float cornerThrottle = 0.6f;
	
	//speed allowed into a turn of 0 and of 90 degrees ahead; above it the kart brakes
	public float brakeLookAhead = 25.0f;
	public float straightSpeed = 40.0f;
	public float cornerSpeed = 12.0f;
	
	//item wait used when the item's controller leaves its own unset (-1)
	public float minWait = 1.0f;
	public float maxWait = 4.0f;
	
	RacePosition position;
	bool holdingItem;
	
	void Start()
	{
		position = GetComponent<RacePosition>();
	}
	
	void Update()
	{
		if (vehicleSetup.controlType != CarControlType.AI || position.activeCurve == null)
		{
			return;
		}
		
		Curve curve = position.activeCurve;
		Vector3 aim = curve.Evaluate(position.curveTime + lookAhead / curve.length);
		Vector3 local = transform.InverseTransformPoint(aim);
		
		float steer = Mathf.Clamp(Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg / fullSteerAngle, -1.0f, 1.0f);
		controls.steeringInput = steer;
		
		Vector3 roadAhead = curve.Derivative(position.curveTime + brakeLookAhead / curve.length);
		float turn = Vector3.Angle(Utils.FlattenY(transform.forward), Utils.FlattenY(roadAhead));
		float allowed = Mathf.Lerp(straightSpeed, cornerSpeed, turn / 90.0f);
		controls.motorInput = controls.speed > allowed ? -1.0f : Mathf.Lerp(1.0f, cornerThrottle, Mathf.Abs(steer));
		
		if (!holdingItem && inventory.currentItem != null && !inventory.isToggling)
		{
			StartCoroutine(UseItem());
		}
	}
	
	IEnumerator UseItem()
	{
		holdingItem = true;
		Item item = inventory.currentItem;
		ItemController ic = inventory.currentController;
		
		float min = ic.minWait < 0.0f ? minWait : ic.minWait;
		float max = ic.maxWait < 0.0f ? maxWait : ic.maxWait;
		yield return new WaitForSeconds(Random.Range(min, max));
		
		while (inventory.currentItem == item && !ic.AICondition(position))
		{
			yield return null;
		}
		
		if (inventory.currentItem == item)
		{
			inventory.Use();
		}
		
		holdingItem = false;
	}
}
