/*
 * Scales a child particle emitter by how much of one terrain type lies under the wheel and by how
 * fast it moves. Start fetches the splat-map indices for terrainType from the tagged
 * TerrainInformation object. SetEffectData adds up the terrainInfo weights at those indices and
 * emits only when that coverage passes effectTreshold and the speed passes velocityTreshold.
 */
using UnityEngine;

public class WheelTerrainEffect : MonoBehaviour 
{
	public TerrainType terrainType;
	int[] splatIndices;
	
	public float velocityTreshold;
	public float maxVelocity = 10.0f;
	public float effectTreshold = 0.05f;
	
	ParticleEmitter pem;
	ParticleData data;

	void Start () 
	{
		pem = GetComponentInChildren<ParticleEmitter>();
		data = new ParticleData(pem);
		
		GameObject o = GameObject.FindWithTag("TerrainInformation");
		
		if (o != null)
		{
			TerrainInformation ti = o.GetComponent<TerrainInformation>();
			splatIndices = ti.GetIndices(terrainType);
		}
	}
	
	public void SetEffectData(float[] terrainInfo, Vector3 velocity)
	{	
		float coverage = 0.0f;
		
		foreach (int i in splatIndices)
		{
			coverage += terrainInfo[i];
		}
		
		if (coverage > effectTreshold)
		{
			float speed = velocity.magnitude;
			
			if (speed > velocityTreshold)
			{
				// At speed 5, maxVelocity 10 and coverage 0.8 the strength is 0.4, which scales
				// the stored minimum and maximum emission to 40%.
				float effectStrength = Mathf.Clamp(speed / maxVelocity, 0.0f, 1.0f) * coverage;
				SetEffectStrength(effectStrength);
			}
			else
			{
				DisableEffect();
			}
		}
		else
		{
			DisableEffect();
		}
	}
	
	public void SetEffectStrength(float strength)
	{
		if (strength <= 0.0f)
		{
			DisableEffect();
		}
		else
		{
			pem.emit = true;
			pem.minEmission = data.minEmission * strength;
			pem.maxEmission = data.maxEmission * strength;
		}
	}
	
	public void DisableEffect()
	{
		if (pem)
		{
			pem.emit = false;
		}
	}
}
