using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Catches fast projectiles passing through things between physics steps: casts along the path
/// moved since the last step and sends OnRaycasterHit(Collider) on the first collider it meets.
/// Triggers, its own colliders and ignored ones are passed through.
/// </summary>
public class BulletRaycaster : MonoBehaviour
{
	// How far past a skipped collider the next cast starts.
	public float skin = 0.01f;

	private List<Collider> ignored = new List<Collider>();
	private Vector3 lastPosition;
	private int mask;

	void Awake()
	{
		ignored.AddRange(GetComponentsInChildren<Collider>());
		mask = ~(1 << LayerMask.NameToLayer("Ignore Raycast"));
	}

	void Start()
	{
		lastPosition = transform.position;
	}

	public void Ignore(Collider[] colliders)
	{
		ignored.AddRange(colliders);
	}

	void FixedUpdate()
	{
		Vector3 position = transform.position;
		Vector3 path = position - lastPosition;
		float distance = path.magnitude;
		Vector3 from = lastPosition;
		lastPosition = position;

		if (distance <= 0.0f)
		{
			return;
		}

		Vector3 dir = path / distance;
		RaycastHit hit;

		while (distance > 0.0f && Physics.Raycast(from, dir, out hit, distance, mask))
		{
			if (!hit.collider.isTrigger && !ignored.Contains(hit.collider))
			{
				SendMessage("OnRaycasterHit", hit.collider, SendMessageOptions.DontRequireReceiver);
				return;
			}

			// Skips the ignored collider and casts on from just behind the hit.
			float step = hit.distance + skin;
			from += dir * step;
			distance -= step;
		}
	}
}
