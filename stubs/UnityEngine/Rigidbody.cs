// Stand-in for Unity 3's Rigidbody: mass, box inertia, drag, forces and torques integrated by Physics.Simulate.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		/// <summary>
		/// Fixed at 7 here; Unity also defaults to 7 but lets maxAngularVelocity change it per
		/// body.
		/// </summary>
		const float MaxAngularVelocity = 7f;

		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic;

		Vector3 v, w, force, torque, com, autoCom, inertia;
		/// <summary>
		/// Only Sleep sets sleeping, so a body here never falls asleep on its own, unlike Unity,
		/// which puts slow-moving bodies to sleep.
		/// </summary>
		bool comSet, sleeping;
		int stamp = -1;

		public Vector3 velocity { get { return v; } set { v = value; sleeping = false; } }
		public Vector3 angularVelocity { get { return w; } set { w = Clamp(value); sleeping = false; } }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public Vector3 centerOfMass
		{
			get { Refresh(); return comSet ? com : autoCom; }
			set { com = value; comSet = true; stamp = -1; }
		}

		public Vector3 inertiaTensor { get { Refresh(); return inertia; } }

		internal Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

		public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
		{
			sleeping = false;
			switch (mode)
			{
				case ForceMode.Force: force += f; break;
				case ForceMode.Acceleration: force += f * mass; break;
				case ForceMode.Impulse: v += f / mass; break;
				default: v += f; break;
			}
		}

		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
		public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(f), mode); }

		public void AddForceAtPosition(Vector3 f, Vector3 point, ForceMode mode = ForceMode.Force)
		{
			AddForce(f, mode);
			AddTorque(Vector3.Cross(point - worldCenterOfMass, f), mode);
		}

		public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
		{
			sleeping = false;
			switch (mode)
			{
				case ForceMode.Force: torque += t; break;
				case ForceMode.Acceleration: torque += Vector3.Scale(t, inertiaTensor); break;
				case ForceMode.Impulse: w = Clamp(w + InvInertia(t)); break;
				default: w = Clamp(w + t); break;
			}
		}

		public void AddTorque(float x, float y, float z) { AddTorque(new Vector3(x, y, z)); }
		public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(t), mode); }

		public Vector3 GetPointVelocity(Vector3 worldPoint)
		{
			return v + Vector3.Cross(w, worldPoint - worldCenterOfMass);
		}

		public void WakeUp() { sleeping = false; }
		public void Sleep() { sleeping = true; v = w = Vector3.zero; }
		public bool IsSleeping() { return sleeping; }
		/// <summary>
		/// Moves the transform at once, where Unity applies the move during the next physics step.
		/// </summary>
		public void MovePosition(Vector3 p) { transform.position = p; }
		public void MoveRotation(Quaternion q) { transform.rotation = q; }

		// World inverse inertia applied to a world vector (diagonal tensor in local axes).
		internal Vector3 InvInertia(Vector3 t)
		{
			Quaternion q = transform.rotation;
			Vector3 l = Quaternion.Inverse(q) * t;
			Vector3 i = inertiaTensor;
			return q * new Vector3(l.x / i.x, l.y / i.y, l.z / i.z);
		}

		internal void ApplyImpulse(Vector3 j, Vector3 point)
		{
			sleeping = false;
			v += j / mass;
			w = Clamp(w + InvInertia(Vector3.Cross(point - worldCenterOfMass, j)));
		}

		internal void Integrate(float dt)
		{
			if (isKinematic || sleeping)
			{
				force = torque = Vector3.zero;
				return;
			}
			if (useGravity)
				v += Physics.gravity * dt;
			v += force * (dt / mass);
			w += InvInertia(torque) * dt;
			force = torque = Vector3.zero;
			v *= 1f / (1f + drag * dt);
			w = Clamp(w * (1f / (1f + angularDrag * dt)));

			Vector3 target = worldCenterOfMass + v * dt;
			float speed = w.magnitude;
			if (speed > 1e-6f)
			{
				Quaternion q = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w / speed) * transform.rotation;
				float n = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
				transform.rotation = new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
			}
			transform.position += target - worldCenterOfMass;
		}

		static Vector3 Clamp(Vector3 a)
		{
			float m = a.magnitude;
			return m > MaxAngularVelocity ? a * (MaxAngularVelocity / m) : a;
		}

		// Once per physics step: centre and inertia from the box colliders of this body (volume-weighted).
		void Refresh()
		{
			if (stamp == Physics.step)
				return;
			stamp = Physics.step;
			List<Box> boxes = new List<Box>();
			float total = 0f;
			Vector3 sum = Vector3.zero;
			foreach (Collider c in GetComponentsInChildren<Collider>())
			{
				if (c.attachedRigidbody != this)
					continue;
				Box b = new Box(c);
				float vol = Mathf.Max(8f * b.h.x * b.h.y * b.h.z, 1e-6f);
				boxes.Add(b);
				total += vol;
				sum += b.c * vol;
			}
			if (boxes.Count == 0)
			{
				autoCom = Vector3.zero;
				inertia = Vector3.one * (mass / 6f);
				return;
			}
			Transform t = transform;
			Quaternion inv = Quaternion.Inverse(t.rotation);
			autoCom = t.InverseTransformPoint(sum / total);
			Vector3 wc = comSet ? t.TransformPoint(com) : sum / total;
			Vector3 it = Vector3.zero;
			foreach (Box b in boxes)
			{
				float m = mass * Mathf.Max(8f * b.h.x * b.h.y * b.h.z, 1e-6f) / total;
				Vector3 e = Vector3.zero;
				for (int i = 0; i < 3; i++)
				{
					Vector3 a = inv * b.Axis(i);
					e += new Vector3(Mathf.Abs(a.x), Mathf.Abs(a.y), Mathf.Abs(a.z)) * b.h[i];
				}
				Vector3 d = inv * (b.c - wc);
				it += new Vector3(e.y * e.y + e.z * e.z, e.x * e.x + e.z * e.z, e.x * e.x + e.y * e.y) * (m / 3f);
				it += new Vector3(d.y * d.y + d.z * d.z, d.x * d.x + d.z * d.z, d.x * d.x + d.y * d.y) * m;
			}
			float min = mass * 1e-3f;
			inertia = new Vector3(Mathf.Max(it.x, min), Mathf.Max(it.y, min), Mathf.Max(it.z, min));
		}
	}
}
