using UnityEngine;
using System.Collections;

/// <summary>
/// The camera intro before the countdown: the main camera moves through the shots (or, without
/// shots, circles the player from the front to behind it) for introTime seconds, then the follow
/// camera takes over. Pause is blocked until then.
/// </summary>
public class CameraIntroPhase : MonoBehaviour
{
	public Transform[] shots;
	public float introTime = 4.0f;
	
	//the circle around the player used without shots
	public float orbitDistance = 8.0f;
	public float orbitHeight = 3.0f;
	
	[HideInInspector]
	public bool blockPause = true;
	[HideInInspector]
	public bool done = false;
	
	IEnumerator Start()
	{
		blockPause = true;
		CameraControl control = Camera.main.GetComponent<CameraControl>();
		control.SetScript(this);
		
		yield return AdditiveSceneLoader.WaitForLoading();
		
		Transform player = GameObject.FindWithTag("Player").transform;
		Timer t = new Timer(introTime);
		
		while (t)
		{
			Show(control, player, t.progress);
			yield return null;
		}
		
		Show(control, player, 1.0f);
		
		CameraFollowPlayer follow = control.GetComponent<CameraFollowPlayer>();
		follow.target = player;
		blockPause = false;
		done = true;
		control.SetScript(follow);
	}
	
	void Show(CameraControl control, Transform player, float progress)
	{
		if (shots.Length > 0)
		{
			float f = progress * (shots.Length - 1);
			int i = Mathf.Min(Mathf.FloorToInt(f), shots.Length - 1);
			int j = Mathf.Min(i + 1, shots.Length - 1);
			float s = f - i;
			control.Place(Vector3.Lerp(shots[i].position, shots[j].position, s), Quaternion.Slerp(shots[i].rotation, shots[j].rotation, s));
		}
		else
		{
			Quaternion around = Quaternion.Euler(0.0f, player.eulerAngles.y + Mathf.Lerp(180.0f, 0.0f, progress), 0.0f);
			Vector3 position = player.position + around * (Vector3.back * orbitDistance) + Vector3.up * orbitHeight;
			control.Place(position, Quaternion.LookRotation(player.position - position));
		}
	}
}
