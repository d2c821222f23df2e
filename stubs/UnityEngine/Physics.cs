// Stand-in for Unity 3's Physics (raycasts, overlaps, the step with box contacts and triggers) and its small types.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public struct LayerMask
	{
		/// <summary>
		/// NameToLayer, LayerToName and GetMask read the names in this fixed table, not the
		/// project's layer settings as Unity does. A name that is not in the table gives -1 from
		/// NameToLayer and is skipped by GetMask.
		/// </summary>
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "",
			"Road", "Surface", "Offroad", "Vehicle", "CarTrigger", "Mirror", "Item", "Minimap" };

		public int value;

		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }

		public static int NameToLayer(string name)
		{
			return string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(names, name);
		}

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < names.Length ? names[layer] : "";
		}

		public static int GetMask(params string[] layerNames)
		{
			int m = 0;
			foreach (string n in layerNames)
				if (NameToLayer(n) >= 0)
					m |= 1 << NameToLayer(n);
			return m;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
		public Collider thisCollider, otherCollider;
	}

	public class Collision
	{
		public Vector3 relativeVelocity;
		public Collider collider;
		public GameObject gameObject;
		public Rigidbody rigidbody;
		public Transform transform;
		public ContactPoint[] contacts;
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = -1;
		/// <summary>
		/// Every contact uses the same Friction value, whereas Unity takes friction from the
		/// colliders' physic materials.
		/// </summary>
		const float Slop = 0.01f, Friction = 0.3f;

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		internal static int step;
		static HashSet<(int, int)> ignored = new HashSet<(int, int)>();
		static Dictionary<(int, int), (Collider, Collider)> touching = new Dictionary<(int, int), (Collider, Collider)>();
		static Dictionary<(int, int), (Collider, Collider)> inTrigger = new Dictionary<(int, int), (Collider, Collider)>();

		static (int, int) Key(Collider a, Collider b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? (x, y) : (y, x);
		}

		public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
		{
			if (ignore)
				ignored.Add(Key(a, b));
			else
				ignored.Remove(Key(a, b));
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, distance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] all = RaycastAll(origin, direction, distance, layerMask);
			hitInfo = all.Length > 0 ? all[0] : new RaycastHit();
			return all.Length > 0;
		}

		// Every collider the ray enters (triggers too, not those it starts inside), nearest first.
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 d = direction.normalized;
			foreach (Collider c in Host.Live<Collider>())
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				float t;
				Vector3 n;
				if (new Box(c).Ray(origin, d, out t, out n) && t <= distance)
					hits.Add(new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c });
			}
			// Unity makes no promise about the order of RaycastAll results, but this stub sorts
			// them by distance. Raycast depends on that sort, because it returns the first element
			// as the nearest hit.
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Linecast(start, end, out hit, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Host.Live<Collider>())
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0
					&& (new Box(c).Closest(position) - position).sqrMagnitude <= radius * radius)
					found.Add(c);
			return found.ToArray();
		}

		internal static void ResetAll()
		{
			gravity = new Vector3(0f, -9.81f, 0f);
			ignored.Clear();
			touching.Clear();
			inTrigger.Clear();
		}

		static bool Dynamic(Rigidbody rb) { return rb != null && !rb.isKinematic; }
		static float InvMass(Rigidbody rb) { return Dynamic(rb) ? 1f / rb.mass : 0f; }
		static Vector3 Vel(Rigidbody rb) { return Dynamic(rb) ? rb.velocity : Vector3.zero; }
		static Vector3 PointVel(Rigidbody rb, Vector3 p) { return Dynamic(rb) ? rb.GetPointVelocity(p) : Vector3.zero; }

		// Inverse effective mass of a body at point p along dir.
		static float K(Rigidbody rb, Vector3 p, Vector3 dir)
		{
			if (!Dynamic(rb))
				return 0f;
			Vector3 r = p - rb.worldCenterOfMass;
			return 1f / rb.mass + Vector3.Dot(dir, Vector3.Cross(rb.InvInertia(Vector3.Cross(r, dir)), r));
		}

		static void Impulse(Rigidbody a, Rigidbody b, Vector3 p, Vector3 j)
		{
			if (Dynamic(a))
				a.ApplyImpulse(-j, p);
			if (Dynamic(b))
				b.ApplyImpulse(j, p);
		}

		// n points from a to b: push apart, then stop the approach along n at each point (no bounce), with friction.
		static void Resolve(Rigidbody a, Rigidbody b, Vector3 n, float depth, List<Vector3> points)
		{
			float ia = InvMass(a), ib = InvMass(b);
			float push = Mathf.Max(depth - Slop, 0f) / (ia + ib);
			if (ia > 0f)
				a.transform.position -= n * (push * ia);
			if (ib > 0f)
				b.transform.position += n * (push * ib);
			for (int pass = 0; pass < 2; pass++)
			{
				foreach (Vector3 p in points)
				{
					Vector3 v = PointVel(b, p) - PointVel(a, p);
					float vn = Vector3.Dot(v, n);
					if (vn >= 0f)
						continue;
					float j = -vn / (K(a, p, n) + K(b, p, n));
					Impulse(a, b, p, n * j);
					Vector3 vt = v - n * vn;
					float vtl = vt.magnitude;
					if (vtl > 1e-4f)
						Impulse(a, b, p, vt * (-Mathf.Min(vtl / (K(a, p, vt / vtl) + K(b, p, vt / vtl)), Friction * j) / vtl));
				}
			}
		}

		static void Send(Collider self, string message, object arg)
		{
			if (self == null)
				return;
			self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject)
				rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		static Collision Hit(Collider self, Collider other, Vector3 relative, Vector3 point, Vector3 normal)
		{
			// Unity lists every contact point of a collision. Here contacts holds one point only:
			// the average of the box contact points, which Simulate passes in.
			ContactPoint cp = new ContactPoint { point = point, normal = normal, thisCollider = self, otherCollider = other };
			return new Collision { relativeVelocity = relative, collider = other, gameObject = other.gameObject,
				rigidbody = other.attachedRigidbody, transform = other.transform, contacts = new[] { cp } };
		}

		// One fixed step: integrate the bodies, then box contacts and trigger overlaps.
		internal static void Simulate(float dt)
		{
			step++;
			foreach (Rigidbody rb in new List<Rigidbody>(Host.Live<Rigidbody>()))
				rb.Integrate(dt);

			List<Collider> cols = new List<Collider>();
			List<Box> boxes = new List<Box>();
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (Collider c in Host.Live<Collider>())
			{
				if (!c.enabled)
					continue;
				cols.Add(c);
				boxes.Add(new Box(c));
				bodies.Add(c.attachedRigidbody);
			}

			var nowTouching = new Dictionary<(int, int), (Collider, Collider)>();
			var nowInTrigger = new Dictionary<(int, int), (Collider, Collider)>();
			List<(Collider, string, object)> messages = new List<(Collider, string, object)>();
			for (int i = 0; i < cols.Count; i++)
			{
				for (int k = i + 1; k < cols.Count; k++)
				{
					Collider a = cols[i], b = cols[k];
					Rigidbody ra = bodies[i], rb = bodies[k];
					bool trigger = a.isTrigger || b.isTrigger;
					if (ra == rb || (!trigger && !Dynamic(ra) && !Dynamic(rb)) || !boxes[i].Touches(boxes[k]))
						continue;
					var key = Key(a, b);
					if (ignored.Contains(key))
						continue;
					Box ba = new Box(a), bb = new Box(b);
					Vector3 n;
					float depth;
					if (!Box.Overlap(ba, bb, out n, out depth))
						continue;
					if (trigger)
					{
						nowInTrigger[key] = (a, b);
						if (!inTrigger.ContainsKey(key))
						{
							messages.Add((a, "OnTriggerEnter", b));
							messages.Add((b, "OnTriggerEnter", a));
						}
						continue;
					}
					List<Vector3> points = Box.ContactPoints(ba, bb, n);
					Vector3 p = Vector3.zero;
					foreach (Vector3 q in points)
						p += q / points.Count;
					Vector3 relative = Vel(rb) - Vel(ra);
					Resolve(ra, rb, n, depth, points);
					nowTouching[key] = (a, b);
					if (!touching.ContainsKey(key))
					{
						messages.Add((a, "OnCollisionEnter", Hit(a, b, relative, p, -n)));
						messages.Add((b, "OnCollisionEnter", Hit(b, a, -relative, p, n)));
					}
				}
			}
			// Pairs no longer overlapping exit; pairs with a destroyed or disabled side are dropped silently.
			foreach (var pair in inTrigger)
			{
				(Collider a, Collider b) = pair.Value;
				if (!nowInTrigger.ContainsKey(pair.Key) && a.Live && b.Live)
				{
					messages.Add((a, "OnTriggerExit", b));
					messages.Add((b, "OnTriggerExit", a));
				}
			}
			inTrigger = nowInTrigger;
			touching = nowTouching;
			// Collisions only ever produce OnCollisionEnter, and triggers produce OnTriggerEnter
			// and OnTriggerExit. Unity also sends OnCollisionStay, OnCollisionExit and
			// OnTriggerStay, which this step never sends.
			foreach (var m in messages)
				Send(m.Item1, m.Item2, m.Item3);
		}
	}

	// A box collider in world space: centre c, unit axes, half extents h.
	internal struct Box
	{
		public Vector3 c, h, min, max;
		Vector3 x, y, z;

		/// <summary>
		/// Every collider, whatever its type, is treated as an oriented box: its LocalSize scaled
		/// by lossyScale, centred on LocalCenter. This box is used for raycasts, OverlapSphere and
		/// contacts alike. Unity tests sphere, capsule and mesh colliders by their own shapes.
		/// </summary>
		public Box(Collider col)
		{
			Transform t = col.transform;
			Quaternion q = t.rotation;
			Vector3 s = Vector3.Scale(col.LocalSize, t.lossyScale) * 0.5f;
			c = t.TransformPoint(col.LocalCenter);
			h = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
			x = q * Vector3.right;
			y = q * Vector3.up;
			z = q * Vector3.forward;
			Vector3 e = Abs(x) * h.x + Abs(y) * h.y + Abs(z) * h.z;
			min = c - e;
			max = c + e;
		}

		static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }

		public Vector3 Axis(int i) { return i == 0 ? x : i == 1 ? y : z; }

		public bool Touches(Box o)
		{
			return min.x <= o.max.x && o.min.x <= max.x && min.y <= o.max.y && o.min.y <= max.y
				&& min.z <= o.max.z && o.min.z <= max.z;
		}

		float Radius(Vector3 l)
		{
			return h.x * Mathf.Abs(Vector3.Dot(x, l)) + h.y * Mathf.Abs(Vector3.Dot(y, l)) + h.z * Mathf.Abs(Vector3.Dot(z, l));
		}

		bool Contains(Vector3 p)
		{
			Vector3 d = p - c;
			for (int i = 0; i < 3; i++)
				if (Mathf.Abs(Vector3.Dot(d, Axis(i))) > h[i] + 1e-3f)
					return false;
			return true;
		}

		Vector3 Support(Vector3 dir)
		{
			Vector3 p = c;
			for (int i = 0; i < 3; i++)
				p += Axis(i) * (Vector3.Dot(Axis(i), dir) >= 0f ? h[i] : -h[i]);
			return p;
		}

		public Vector3 Closest(Vector3 p)
		{
			Vector3 r = c;
			for (int i = 0; i < 3; i++)
				r += Axis(i) * Mathf.Clamp(Vector3.Dot(p - c, Axis(i)), -h[i], h[i]);
			return r;
		}

		// Slab test in the box's frame; false when the ray starts inside.
		public bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 normal)
		{
			t = 0f;
			normal = Vector3.zero;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			bool inside = true;
			for (int i = 0; i < 3; i++)
			{
				float lo = Vector3.Dot(o - c, Axis(i)), ld = Vector3.Dot(d, Axis(i));
				if (Mathf.Abs(lo) > h[i])
					inside = false;
				if (Mathf.Abs(ld) < 1e-8f)
				{
					if (Mathf.Abs(lo) > h[i])
						return false;
					continue;
				}
				float t1 = (-h[i] - lo) / ld, t2 = (h[i] - lo) / ld;
				if (t1 > t2)
					(t1, t2) = (t2, t1);
				if (t1 > tmin)
				{
					tmin = t1;
					normal = ld > 0f ? -Axis(i) : Axis(i);
				}
				tmax = Mathf.Min(tmax, t2);
			}
			if (inside || tmin > tmax || tmin < 0f)
				return false;
			t = tmin;
			return true;
		}

		// Separating axis test; n (from a to b) and depth of the least overlap, face axes preferred.
		public static bool Overlap(Box a, Box b, out Vector3 n, out float depth)
		{
			n = Vector3.up;
			depth = 0f;
			float best = float.MaxValue;
			Vector3 d = b.c - a.c;
			for (int i = 0; i < 15; i++)
			{
				Vector3 l = i < 3 ? a.Axis(i) : i < 6 ? b.Axis(i - 3) : Vector3.Cross(a.Axis((i - 6) / 3), b.Axis((i - 6) % 3));
				float len = l.magnitude;
				if (len < 1e-4f)
					continue;
				l /= len;
				float dist = Vector3.Dot(d, l);
				float overlap = a.Radius(l) + b.Radius(l) - Mathf.Abs(dist);
				if (overlap < 0f)
					return false;
				float score = i < 6 ? overlap : overlap * 1.05f + 1e-3f;
				if (score < best)
				{
					best = score;
					depth = overlap;
					n = dist < 0f ? -l : l;
				}
			}
			return true;
		}

		// The corners inside the other box, else the point midway between the deepest points.
		public static List<Vector3> ContactPoints(Box a, Box b, Vector3 n)
		{
			List<Vector3> points = new List<Vector3>();
			for (int k = 0; k < 16; k++)
			{
				Box self = k < 8 ? a : b, other = k < 8 ? b : a;
				Vector3 p = self.c + self.x * ((k & 1) != 0 ? self.h.x : -self.h.x)
					+ self.y * ((k & 2) != 0 ? self.h.y : -self.h.y) + self.z * ((k & 4) != 0 ? self.h.z : -self.h.z);
				if (other.Contains(p))
					points.Add(p);
			}
			if (points.Count == 0)
				points.Add((a.Support(n) + b.Support(-n)) * 0.5f);
			return points;
		}
	}
}
