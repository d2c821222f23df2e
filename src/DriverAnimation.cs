/*
 * Animates the driver and co-drivers. A coroutine per Animation blends turn-left, turn-right and
 * idle by steering input every frame. When the race finishes it plays win or lose once, and after
 * cheeringTime only the driver fades back to idle. Using a Hypnotee item plays a throw on the
 * co-drivers, and hard crashes play crash.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DriverAnimation : MonoBehaviour
{
	public Animation driver;
	public List<Animation> coDrivers;

	public float steeringInput
		{
			get
			{
				// VehicleControls is fetched lazily, so steering can be read before or without
				// Start.
				if (ctrl == null)
				{
					ctrl = GetComponent<VehicleControls>();
				}
				
				return ctrl.steeringInput;
			}
		}
	
	public float cheeringTime = 5f;
	
	private RacePhase race;
	private RacePosition position;
	
	private VehicleControls ctrl;
	
	private bool finalized = false;
	private bool doneCheering = false;
	
	void Start()
	{
		position = GetComponent<RacePosition>();

		GameObject raceObj = GameObject.FindWithTag("Race");
		if (raceObj)
		{
			race = raceObj.GetComponent<RacePhase>();
		}

		if (driver)
		{
			driver.Play("idle");
			StartCoroutine("DoAnimation", driver);
		}

		foreach (Animation anim in coDrivers)
		{
			anim.Play("idle");
			StartCoroutine("DoAnimation", anim);
		}
	}
	
	IEnumerator DoAnimation(Animation anim)
	{
		while (true)
		{
			// Example: steering 0.4 gives turn right 0.4, turn left 0 and idle 0.6.
			anim.Blend("turn right", Mathf.Clamp01(steeringInput));
			anim.Blend("turn left", Mathf.Clamp01(-steeringInput));
			anim.Blend("idle",  1f - Mathf.Abs(steeringInput));
		
			if (race && RacePhase.finished && !finalized && !doneCheering)
			{
				// finalized is shared by all the coroutines, so only the first one to see the
				// finish plays win or lose; the others just keep blending.
				finalized = true;
		
				if (position.currentRank == 1)
				{
					anim.CrossFade("win", 0.1f);
				}
				else
				{
					anim.CrossFade("lose", 0.1f);
				}
				StartCoroutine("RevertAttentionToRoad");
			}
			
			yield return null;
		}
	}
	
	IEnumerator RevertAttentionToRoad()
	{
		// After cheering, only the driver is crossfaded back to idle; co-drivers keep their win or
		// lose clip.
		yield return new WaitForSeconds(cheeringTime);
		
		doneCheering = true;
		if (driver)
			driver.CrossFade("idle", 0.1f);
	}
	
	void OnItemUse(Item.ItemType t)
	{
		if (t == Item.ItemType.Hypnotee)
		{
			foreach (Animation anim in coDrivers)
			{
				anim.Play("throw");
			}
		}
	}
	
	void OnCollisionEnter(Collision collision)
	{
		if (collision.relativeVelocity.magnitude > 15f && collision.collider.gameObject.layer != LayerMask.NameToLayer("Surface") 
			&& collision.collider.gameObject.layer != LayerMask.NameToLayer("Offroad") 
			&& collision.collider.gameObject.layer != LayerMask.NameToLayer("Road"))
		{
			if (driver)
				driver.Play("crash");
			
			foreach (Animation anim in coDrivers)
			{
				anim.Play("crash");
			}
		}
	}
}
