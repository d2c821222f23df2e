using UnityEngine;

/// <summary>
/// An exhaust flame that follows the boost: its power moves toward targetPower (0 or 1) and drives
/// the emitter's emission.
/// </summary>
public class BoostFlame : MonoBehaviour
{
	public float targetPower = 0.0f;
	// Power change per second.
	public float rampSpeed = 4.0f;

	private float power = 0.0f;
	private ParticleEmitter pem;
	private ParticleData data;

	void Awake()
	{
		pem = GetComponentInChildren<ParticleEmitter>();
		data = new ParticleData(pem);
		pem.emit = false;
	}

	void Update()
	{
		float step = rampSpeed * Time.deltaTime;
		power = Mathf.Clamp(targetPower, power - step, power + step);

		float strength = EasingFunction.easeInOut.Ease(power);
		pem.emit = power > 0.0f;
		pem.minEmission = data.minEmission * strength;
		pem.maxEmission = data.maxEmission * strength;
	}
}
