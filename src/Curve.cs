using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The track's centre line: a closed Catmull-Rom spline through the points, in driving order.
/// The parameter t runs 0..1 once around (wrapping), each point starting an equal share of it.
/// Where a method takes samples, that is the number of samples per segment.
/// </summary>
public class Curve : MonoBehaviour
{
	public List<Transform> points = new List<Transform>();
	
	private float _length = -1.0f;
	
	// Arc length once around, measured on first use.
	public float length
	{
		get
		{
			if (_length < 0.0f)
			{
				float[] table = Measure(20);
				_length = table[table.Length - 1];
			}
			
			return _length;
		}
	}
	
	Vector3 Point(int i)
	{
		int n = points.Count;
		return points[((i % n) + n) % n].position;
	}
	
	// Splits t into a segment index and the position s (0..1) inside it.
	void Segment(float t, out int i, out float s)
	{
		float u = (t - Mathf.Floor(t)) * points.Count;
		i = Mathf.Min(Mathf.FloorToInt(u), points.Count - 1);
		s = u - i;
	}
	
	public Vector3 Evaluate(float t)
	{
		int i;
		float s;
		Segment(t, out i, out s);
		
		Vector3 p0 = Point(i - 1), p1 = Point(i), p2 = Point(i + 1), p3 = Point(i + 2);
		
		return 0.5f * (2.0f * p1 + (p2 - p0) * s + (2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3) * (s * s)
			+ (3.0f * p1 - p0 - 3.0f * p2 + p3) * (s * s * s));
	}
	
	// Tangent dEvaluate/dt: points in the driving direction.
	public Vector3 Derivative(float t)
	{
		int i;
		float s;
		Segment(t, out i, out s);
		
		Vector3 p0 = Point(i - 1), p1 = Point(i), p2 = Point(i + 1), p3 = Point(i + 2);
		
		Vector3 d = 0.5f * ((p2 - p0) + (2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3) * (2.0f * s)
			+ (3.0f * p1 - p0 - 3.0f * p2 + p3) * (3.0f * s * s));
		return d * points.Count;
	}
	
	// Cumulative arc length at each of points.Count * samples equal steps of t.
	float[] Measure(int samples)
	{
		int total = points.Count * samples;
		float[] table = new float[total + 1];
		Vector3 prev = Evaluate(0.0f);
		
		for (int k = 1; k <= total; k++)
		{
			Vector3 p = Evaluate((float)k / total);
			table[k] = table[k - 1] + Vector3.Distance(prev, p);
			prev = p;
		}
		
		return table;
	}
	
	/// <summary>
	/// Turns t as a fraction of the arc length into the curve parameter at that distance, so equal
	/// steps of t move equal distances.
	/// </summary>
	public float Reparameterize(float t, int samples)
	{
		float[] table = Measure(samples);
		int total = table.Length - 1;
		float target = (t - Mathf.Floor(t)) * table[total];
		
		for (int k = 1; k <= total; k++)
		{
			if (table[k] >= target)
			{
				float span = table[k] - table[k - 1];
				float f = span > 0.0f ? (target - table[k - 1]) / span : 0.0f;
				return (k - 1 + f) / total;
			}
		}
		
		return 0.0f;
	}
	
	/// <summary>
	/// The curve point nearest to point: the best of the samples, refined by halving steps around it.
	/// </summary>
	public Vector3 ClosestPointOnCurve(Vector3 point, int samples, out float t)
	{
		int total = points.Count * samples;
		float best = 0.0f;
		float bestDistance = Mathf.Infinity;
		
		for (int k = 0; k < total; k++)
		{
			float u = (float)k / total;
			float d = (Evaluate(u) - point).sqrMagnitude;
			
			if (d < bestDistance)
			{
				bestDistance = d;
				best = u;
			}
		}
		
		float step = 1.0f / total;
		
		for (int i = 0; i < 8; i++)
		{
			step *= 0.5f;
			float a = (Evaluate(best - step) - point).sqrMagnitude;
			float b = (Evaluate(best + step) - point).sqrMagnitude;
			
			if (a < bestDistance && a <= b)
			{
				bestDistance = a;
				best -= step;
			}
			else if (b < bestDistance)
			{
				bestDistance = b;
				best += step;
			}
		}
		
		t = best - Mathf.Floor(best);
		return Evaluate(t);
	}
}
