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
	Vector3 back;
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
		
		Vector3 wantedBack = Utils.FlattenY(target.forward).normalized;
		back = snap ? wantedBack : Vector3.Slerp(back, wantedBack, Time.deltaTime * turnDamping);
		snap = false;
		
		Vector3 position = target.position - back * distance * (1.0f + distanceFactor * 0.5f) + Vector3.up * height;
		Vector3 look = target.position + Vector3.up * lookHeight;
		control.Place(position, Quaternion.LookRotation(look - position));
	}
}
