// Stand-in for Unity 3's Transform: local pose, parent and children, world pose computed through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Transform : Component, IEnumerable
	{
		Transform above;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 position
		{
			get { return (object)above == null ? localPosition : above.TransformPoint(localPosition); }
			set { localPosition = (object)above == null ? value : above.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)above == null ? localRotation : above.rotation * localRotation; }
			set { localRotation = (object)above == null ? value : Quaternion.Inverse(above.rotation) * value; }
		}

		/// <summary>
		/// Here scales multiply axis by axis down the parents with rotations ignored; Unity builds
		/// lossyScale from the world rotation and scale, so for a child turned 90 degrees about z
		/// under a parent scaled (2, 1, 1) Unity gives about (1, 2, 1) where this stub gives (2, 1,
		/// 1).
		/// </summary>
		public Vector3 lossyScale
		{
			get { return (object)above == null ? localScale : Vector3.Scale(above.lossyScale, localScale); }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		// Setting the parent keeps the world pose.
		public Transform parent
		{
			get { return above; }
			set { SetParent(value, true); }
		}

		internal void SetParent(Transform p, bool keepWorld)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if ((object)above != null)
				above.children.Remove(this);
			above = (object)p != null && !p.destroyed ? p : null;
			if ((object)above != null)
				above.children.Add(this);
			if (keepWorld)
			{
				position = pos;
				rotation = rot;
				localScale = (object)above == null ? scale : Divide(scale, above.lossyScale);
			}
		}

		public Transform root
		{
			get { return (object)above == null ? this : above.root; }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		// A direct child by name, or a path of names separated by '/'.
		public Transform Find(string name)
		{
			Transform at = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in at.children)
					if (c.name == part)
					{
						next = c;
						break;
					}
				if ((object)next == null)
					return null;
				at = next;
			}
			return at;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p);
			return (object)above == null ? v : above.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = (object)above == null ? p : above.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(localRotation) * (v - localPosition), localScale);
		}

		public Vector3 TransformDirection(Vector3 d)
		{
			return rotation * d;
		}

		public Vector3 InverseTransformDirection(Vector3 d)
		{
			return Quaternion.Inverse(rotation) * d;
		}

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		public void Rotate(Vector3 eulerAngles)
		{
			Rotate(eulerAngles.x, eulerAngles.y, eulerAngles.z);
		}

		public void Translate(Vector3 translation)
		{
			position += TransformDirection(translation);
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 0f)
				rotation = Quaternion.LookRotation(d);
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position);
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return (object)above == null ? local : above.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return localToWorldMatrix.inverse; }
		}
	}
}
