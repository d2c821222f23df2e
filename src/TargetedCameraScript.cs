using UnityEngine;

/// <summary>
/// A camera script that looks after one target.
/// </summary>
public class TargetedCameraScript : MonoBehaviour
{
	public Transform target;
}
