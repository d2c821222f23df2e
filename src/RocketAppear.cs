using UnityEngine;
using System.Collections;

/// <summary>
/// The rocket model under a riding car: grows in when spawned, shrinks away and destroys itself on
/// Vanish.
/// </summary>
public class RocketAppear : MonoBehaviour
{
	public float appearTime = 0.3f;
	public float vanishTime = 0.5f;

	private Vector3 fullScale;

	void Start()
	{
		// Read once the model hangs under the car.
		fullScale = transform.localScale;
		StartCoroutine("Appear");
	}

	IEnumerator Appear()
	{
		Timer t = new Timer(appearTime);
		while (t)
		{
			transform.localScale = Vector3.Lerp(Vector3.zero, fullScale, t.progress);
			yield return null;
		}
		transform.localScale = fullScale;
	}

	public void Vanish()
	{
		StopCoroutine("Appear");
		StartCoroutine("Shrink");
	}

	IEnumerator Shrink()
	{
		Vector3 from = transform.localScale;
		Timer t = new Timer(vanishTime);
		while (t)
		{
			transform.localScale = Vector3.Lerp(from, Vector3.zero, t.progress);
			yield return null;
		}
		Destroy(gameObject);
	}
}
