using UnityEngine;

/// <summary>
/// Spray from a wheel running through water; stronger with speed.
/// </summary>
public class WheelWaterSplash : MonoBehaviour
{
	// Speed at which the spray is full.
	public float maxVelocity = 20.0f;

	private ParticleEmitter pem;
	private ParticleData data;

	void Awake()
	{
		pem = GetComponentInChildren<ParticleEmitter>();
		data = new ParticleData(pem);
		pem.emit = false;
	}

	public void OnEnterWater(Vector3 velocity)
	{
		float strength = Mathf.Clamp01(velocity.magnitude / maxVelocity);
		pem.emit = true;
		pem.minEmission = data.minEmission * strength;
		pem.maxEmission = data.maxEmission * strength;
	}

	public void OnExitWater()
	{
		pem.emit = false;
	}
}
