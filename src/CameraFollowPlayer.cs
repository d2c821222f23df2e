using UnityEngine;

/// <summary>
/// Follows behind and above the target, turning after it smoothly; distanceFactor (0..1, set by
/// the speed effect) pulls the camera back by up to half the distance.
/// </summary>
public class CameraFollowPlayer : TargetedCameraScript
{
	public float distance = 6.0f;
	public float height = 2.5f;
	public float lookHeight = 1.0f;
	public float turnDamping = 4.0f;
	
	[HideInInspector]
	public float distanceFactor = 0.0f;
	
	CameraControl control;
	Vector3 heading;
	bool snap = true;
	
	void Awake()
	{
		control = GetComponent<CameraControl>();
	}
	
	void OnEnable()
	{
		snap = true;
	}
	
	void LateUpdate()
	{
		if (target == null)
		{
			GameObject player = GameObject.FindWithTag("Player");
			
			if (player == null)
			{
				return;
			}
			
			target = player.transform;
		}
		
		Vector3 wantedHeading = Utils.FlattenY(target.forward).normalized;
		heading = snap ? wantedHeading : Vector3.Slerp(heading, wantedHeading, Time.deltaTime * turnDamping);
		snap = false;
		
		Vector3 position = target.position - heading * distance * (1.0f + distanceFactor * 0.5f) + Vector3.up * height;
		Vector3 look = target.position + Vector3.up * lookHeight;
		control.Place(position, Quaternion.LookRotation(look - position));
	}
}
