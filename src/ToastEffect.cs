using UnityEngine;
using System.Collections;

/// <summary>
/// The "toasted" look of a car hit by a missile or slipped hard: its emitters puff and its shown
/// objects (e.g. soot, stars) appear for a short time.
/// </summary>
public class ToastEffect : MonoBehaviour
{
	public float duration = 1.5f;
	public float emitTime = 0.3f;
	public ParticleEmitter[] emitters;
	public GameObject[] shownObjects;

	void Awake()
	{
		Show(false);
		Emit(false);
	}

	public void StartToast()
	{
		StopCoroutine("Toast");
		StartCoroutine("Toast");
	}

	IEnumerator Toast()
	{
		Show(true);
		Emit(true);
		yield return new WaitForSeconds(emitTime);
		Emit(false);
		yield return new WaitForSeconds(duration - emitTime);
		Show(false);
	}

	void Show(bool on)
	{
		foreach (GameObject o in shownObjects)
		{
			o.SetActiveRecursively(on);
		}
	}

	void Emit(bool on)
	{
		foreach (ParticleEmitter pe in emitters)
		{
			pe.emit = on;
		}
	}
}
