using UnityEngine;

/// <summary>
/// An emitter's emission settings as set up, so effects can scale from them.
/// </summary>
public class ParticleData
{
	public float minEmission;
	public float maxEmission;

	public ParticleData(ParticleEmitter pem)
	{
		minEmission = pem.minEmission;
		maxEmission = pem.maxEmission;
	}
}
