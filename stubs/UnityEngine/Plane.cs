// Stand-in for Unity 3's Plane: a unit normal and the distance from the origin (Dot(normal, p) + distance = 0).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Plane
	{
		public Vector3 normal;
		public float distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			normal = inNormal.normalized;
			distance = -Vector3.Dot(normal, inPoint);
		}

		public Plane(Vector3 inNormal, float d)
		{
			normal = inNormal.normalized;
			distance = d;
		}

		public float GetDistanceToPoint(Vector3 p) { return Vector3.Dot(normal, p) + distance; }
		public bool GetSide(Vector3 p) { return Vector3.Dot(normal, p) + distance > 0f; }
	}
}
