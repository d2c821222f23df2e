using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the track's skid marks (tag "SkidmarkGenerator"): each wheel's consecutive points are
/// joined into flat segments on the ground, kept in a ring so the oldest marks give way.
/// </summary>
public class SkidmarkGenerator : MonoBehaviour
{
	public struct Skidmark
	{
		public Vector3 startLeft, startRight, endLeft, endRight;
		public Vector3 normal;
		public Color color;
		public float width;
	}

	class LastPoint
	{
		public Vector3 position;
		public Vector3 side;
		public int frame;
	}

	public int maxMarks = 1024;
	// Points closer than this to the wheel's last one are skipped.
	public float minDistance = 0.1f;
	// Marks float this far above the ground.
	public float groundOffset = 0.02f;

	private Skidmark[] marks;
	private int next = 0;
	private int count = 0;
	private Dictionary<WheelControl, LastPoint> lastPoints = new Dictionary<WheelControl, LastPoint>();

	public int markCount
	{
		get
		{
			return count;
		}
	}

	void Awake()
	{
		marks = new Skidmark[maxMarks];
	}

	/// <summary>
	/// Adds a point under the wheel; it joins the wheel's last point when that was added this frame
	/// or the one before, else a new streak starts.
	/// </summary>
	public void AddSkidmarkPoint(WheelControl wheel, Color color, Vector3 point, Vector3 forward, Vector3 normal, float width)
	{
		Vector3 position = point + normal * groundOffset;
		Vector3 side = Vector3.Cross(forward, normal).normalized * (width * 0.5f);
		LastPoint last;

		if (!lastPoints.TryGetValue(wheel, out last) || Time.frameCount - last.frame > 1)
		{
			last = new LastPoint();
			last.position = position;
			last.side = side;
			lastPoints[wheel] = last;
		}
		else if ((position - last.position).magnitude >= minDistance)
		{
			Skidmark m = new Skidmark();
			m.startLeft = last.position - last.side;
			m.startRight = last.position + last.side;
			m.endLeft = position - side;
			m.endRight = position + side;
			m.normal = normal;
			m.color = color;
			m.width = width;

			marks[next] = m;
			next = (next + 1) % maxMarks;
			count = Mathf.Min(count + 1, maxMarks);

			last.position = position;
			last.side = side;
		}

		last.frame = Time.frameCount;
	}
}
