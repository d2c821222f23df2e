// Stand-in for Unity 3's GameObject: a named object with a Transform, components, tag, layer and active state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool asset, keep, isActive = true;
		public string tag = "Untagged";
		public int layer;

		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			asset = Host.assetDepth > 0;
			Host.Track(this);
			transform = new Transform();
			Attach(transform);
			foreach (Type t in components)
				AddComponent(t);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			Host.Track(c);
		}

		// Unity 3: per object, not hierarchical. The first activation wakes the scripts; deactivation
		// disables them and stops their coroutines.
		public bool active
		{
			get { return isActive; }
			set
			{
				if (isActive == value)
					return;
				isActive = value;
				if (asset || destroyed)
					return;
				foreach (Component c in components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && !mb.destroyed)
					{
						if (value)
							mb.Activated();
						else
							mb.Deactivated();
					}
				}
			}
		}

		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.SetActiveRecursively(state);
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		// A script added to an active scene object wakes at once (or after the scene builder ran).
		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null && !asset && isActive)
				Host.Wake(mb);
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
				if (c is T)
					found.Add((T)c);
			return found.ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return (T)GetComponentInChildren(typeof(T));
		}

		public Component GetComponentInChildren(Type type)
		{
			List<Component> found = new List<Component>();
			Gather(transform, type, false, true, found);
			return found.Count > 0 ? found[0] : null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			List<Component> found = new List<Component>();
			Gather(transform, typeof(T), includeInactive, false, found);
			return found.ConvertAll(c => (T)c).ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> found = new List<Component>();
			Gather(transform, type, includeInactive, false, found);
			return found.ToArray();
		}

		// Self first, then the children depth first; inactive objects are skipped unless asked for.
		static void Gather(Transform at, Type type, bool inactive, bool firstOnly, List<Component> found)
		{
			GameObject g = at.gameObject;
			if (inactive || g.isActive)
			{
				foreach (Component c in g.components)
				{
					if (type.IsInstanceOfType(c))
					{
						found.Add(c);
						if (firstOnly)
							return;
					}
				}
			}
			foreach (Transform child in at.children)
			{
				Gather(child, type, inactive, firstOnly, found);
				if (firstOnly && found.Count > 0)
					return;
			}
		}

		public void SendMessage(string methodName)
		{
			Send(methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			Send(methodName, value, true, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Send(methodName, value, true, options);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Send(methodName, null, false, options);
		}

		// Every script of the object gets it, enabled or not.
		void Send(string methodName, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && !mb.destroyed && mb.Message(methodName, value, hasValue))
					received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
		}

		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		/// <summary>
		/// Compares the whole name only; unlike Unity, a name containing '/' is not read as a path
		/// through the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Host.objects)
				if (!go.destroyed && go.isActive && go.name == name)
					return go;
			return null;
		}

		/// <summary>
		/// A tag that no live active object carries gives null here, with no check that the tag is
		/// defined, whereas Unity throws for a tag missing from its tag list.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in Host.objects)
				if (!go.destroyed && go.isActive && go.tag == tag)
					return go;
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return FindWithTag(tag);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in Host.objects)
				if (!go.destroyed && go.isActive && go.tag == tag)
					found.Add(go);
			return found.ToArray();
		}
	}
}
