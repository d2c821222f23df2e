using UnityEngine;

/// <summary>
/// The track's water (tag "InteractiveWater"): bobs gently up and down around its base height.
/// </summary>
public class WaterBob : MonoBehaviour
{
	public float bobHeight = 0.1f;
	// Seconds for one bob up and down.
	public float bobPeriod = 4.0f;

	private float baseHeight;
	private float _waterLevel;

	public float waterLevel
	{
		get
		{
			return _waterLevel;
		}
	}

	void Awake()
	{
		baseHeight = transform.position.y;
		_waterLevel = baseHeight;
	}

	void Update()
	{
		_waterLevel = baseHeight + Mathf.Sin(Time.time * 2.0f * Mathf.PI / bobPeriod) * bobHeight;
		Vector3 p = transform.position;
		p.y = _waterLevel;
		transform.position = p;
	}
}
