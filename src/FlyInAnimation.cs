using UnityEngine;

// GUI drawn between BeginAnimate and EndAnimate slides in from offset once Play is called
// (until then it waits at the offset). Runs on real time, so it also plays while paused.
[System.Serializable]
public class FlyInAnimation
{
	public Vector2 offset = new Vector2(0f, -300f);
	public float time = 0.5f;
	public float delay = 0f;

	private bool playing = false;
	private float startTime;
	private Matrix4x4 savedMatrix;

	public void Play()
	{
		playing = true;
		startTime = Time.realtimeSinceStartup + delay;
	}

	// 0 at the offset, 1 in place; eases out.
	float Progress()
	{
		if (!playing)
			return 0f;
		float t = Time.realtimeSinceStartup - startTime;
		float p = time <= 0f ? (t >= 0f ? 1f : 0f) : Mathf.Clamp01(t / time);
		return 1f - (1f - p) * (1f - p) * (1f - p);
	}

	public void BeginAnimate()
	{
		savedMatrix = GUI.matrix;
		Vector2 o = offset * (1f - Progress());
		GUI.matrix = Matrix4x4.TRS(new Vector3(o.x, o.y, 0f), Quaternion.identity, Vector3.one) * savedMatrix;
	}

	public void EndAnimate()
	{
		GUI.matrix = savedMatrix;
	}
}
