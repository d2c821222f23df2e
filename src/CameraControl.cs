using UnityEngine;

/// <summary>
/// On the main camera: one camera script at a time places the camera, through Place. Switching
/// scripts crossfades from the camera's last pose over crossfadeTime.
/// </summary>
public class CameraControl : MonoBehaviour
{
	public float crossfadeTime = 0.5f;
	
	private MonoBehaviour _currentScript;
	public MonoBehaviour currentScript
	{
		get
		{
			return _currentScript;
		}
	}
	
	Timer fade;
	Vector3 fadePosition;
	Quaternion fadeRotation;
	
	public bool crossfading
	{
		get
		{
			return fade != null && !fade.expired;
		}
	}
	
	// Enables script and disables the previous one and the other camera scripts on the camera.
	public void SetScript(MonoBehaviour script)
	{
		if (_currentScript != null)
		{
			_currentScript.enabled = false;
		}
		
		foreach (TargetedCameraScript s in GetComponents<TargetedCameraScript>())
		{
			s.enabled = s == script;
		}
		
		script.enabled = true;
		_currentScript = script;
		
		fadePosition = transform.position;
		fadeRotation = transform.rotation;
		fade = new Timer(crossfadeTime);
	}
	
	public void Place(Vector3 position, Quaternion rotation)
	{
		if (crossfading)
		{
			position = Vector3.Lerp(fadePosition, position, fade.progress);
			rotation = Quaternion.Slerp(fadeRotation, rotation, fade.progress);
		}
		
		transform.position = position;
		transform.rotation = rotation;
	}
}
