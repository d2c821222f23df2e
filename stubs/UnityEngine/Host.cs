// Host side of the Unity stand-in (not Unity API): frame loop, scenes, prefabs, Instantiate, destroy queue, input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Host
	{
		internal class Load
		{
			public string name;
			public bool additive;

			public Load(string name, bool additive)
			{
				this.name = name;
				this.additive = additive;
			}
		}

		public static float streamSeconds = 1f;
		public static Action<string, object[]> page;
		public static List<string> log = new List<string>();

		// Scene objects, components and scripts in creation order (assets are not listed).
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> comps = new List<Component>();
		internal static List<MonoBehaviour> scripts = new List<MonoBehaviour>();
		internal static List<Load> loads = new List<Load>();
		internal static int assetDepth, steps;
		static int defer;
		static double fixedTime;
		static List<MonoBehaviour> pending = new List<MonoBehaviour>();
		static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static List<Action> posts = new List<Action>();
		static List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();

		public static List<GUI.Draw> Drawn
		{
			get { return GUI.drawn; }
		}

		public static void RegisterScene(string name, Action build)
		{
			scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		internal static int SceneIndex(string name)
		{
			return scenes.FindIndex(s => s.Key == name);
		}

		public static void Start(string scene)
		{
			Time.Reset();
			steps = 0;
			fixedTime = 0;
			LoadNow(new Load(scene, false));
		}

		public static void Post(Action action)
		{
			posts.Add(action);
		}

		public static void SetMouse(float x, float y) { Input.HostMouse(new Vector2(x, y)); }
		public static void Click(float x, float y) { Input.HostClick(new Vector2(x, y)); }
		public static void Press(string button) { Input.HostPress(button); }
		public static void SetAxis(string axis, float value) { Input.HostAxis(axis, value); }

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
				Frame();
		}

		public static void Frame()
		{
			Action[] todo = posts.ToArray();
			posts.Clear();
			foreach (Action a in todo)
				Guard(a, "Host.Post");
			foreach (Load l in loads.ToArray())
			{
				loads.Remove(l);
				LoadNow(l);
			}
			Input.NextFrame();
			Time.Advance();
			for (int i = 0; i < scripts.Count; i++)
				if (!scripts[i].started && scripts[i].Ready)
					scripts[i].DoStart();
			float dt = Time.delta;
			fixedTime += dt;
			while (Time.fixedDeltaTime > 0f && fixedTime >= Time.fixedDeltaTime - 1e-6)
			{
				fixedTime -= Time.fixedDeltaTime;
				Time.delta = Time.fixedDeltaTime;
				MonoBehaviour.CallAll("FixedUpdate");
				Guard(() => Physics.Simulate(Time.fixedDeltaTime), "Physics");
				steps++;
				MonoBehaviour.RunRoutines(true);
			}
			Time.delta = dt;
			MonoBehaviour.CallAll("Update");
			MonoBehaviour.RunInvokes();
			MonoBehaviour.RunRoutines(false);
			MonoBehaviour.CallAll("LateUpdate");
			Guard(() => Animation.StepAll(dt), "Animation");
			Guard(() => AudioSource.StepAll(dt), "AudioSource");
			Guard(() => ParticleEmitter.StepAll(dt), "ParticleEmitter");
			Gui();
			EndOfFrame();
		}

		// OnGUI once per input event (front-most depth first), then once for the Repaint (back first).
		static void Gui()
		{
			// No Layout event is sent ahead of each input event or the Repaint, unlike Unity,
			// which calls OnGUI with EventType.Layout first.
			List<MonoBehaviour> gui = scripts.Where(s => s.HasGUI && s.started && s.Ready).ToList();
			foreach (Event e in Input.TakeEvents())
			{
				foreach (MonoBehaviour s in gui.OrderBy(s => s.guiDepth))
				{
					Event.current = e;
					s.DoGUI();
				}
			}
			GUI.BeginRepaint();
			foreach (MonoBehaviour s in gui.OrderByDescending(s => s.guiDepth))
			{
				Event.current = new Event { type = EventType.Repaint };
				s.DoGUI();
			}
		}

		static void EndOfFrame()
		{
			while (doomed.Exists(d => d.Value <= Time.now + 1e-5))
			{
				List<KeyValuePair<Object, double>> all = doomed;
				doomed = new List<KeyValuePair<Object, double>>();
				foreach (KeyValuePair<Object, double> d in all)
				{
					if (d.Value <= Time.now + 1e-5)
						DestroyNow(d.Key);
					else
						doomed.Add(d);
				}
			}
			Sweep();
		}

		static void Sweep()
		{
			objects.RemoveAll(o => o.destroyed);
			comps.RemoveAll(c => c.destroyed);
			scripts.RemoveAll(s => s.destroyed);
		}

		static void Guard(Action a, string where)
		{
			try
			{
				a();
			}
			catch (Exception e)
			{
				Fail(e, where);
			}
		}

		internal static void Fail(Exception e, string where)
		{
			if (e is TargetInvocationException && e.InnerException != null)
				e = e.InnerException;
			Debug.LogError(e.GetType().Name + ": " + e.Message + " (in " + where + ")\n" + e.StackTrace);
		}

		// LoadLevel destroys every root not kept by DontDestroyOnLoad; the built objects wake after the
		// builder, then OnLevelWasLoaded goes to every script (not on additive loads, as in Unity).
		static void LoadNow(Load l)
		{
			int index = SceneIndex(l.name);
			if (index < 0)
			{
				Debug.LogError("Level '" + l.name + "' couldn't be loaded because it is not registered");
				return;
			}
			if (!l.additive)
			{
				foreach (GameObject go in objects.ToArray())
					if (!go.destroyed && (object)go.transform.parent == null && !go.keep)
						DestroyNow(go);
				Sweep();
				Application.loadedLevelName = l.name;
				Application.loadedLevel = index;
			}
			defer++;
			Guard(scenes[index].Value, "scene " + l.name);
			EndDefer();
			if (!l.additive)
				foreach (MonoBehaviour s in scripts.ToArray())
					if (s.awoken && s.Alive)
						s.Message("OnLevelWasLoaded", index, true);
		}

		internal static void Track(GameObject go)
		{
			if (!go.asset)
				objects.Add(go);
		}

		internal static void Track(Component c)
		{
			if (c.go.asset)
				return;
			comps.Add(c);
			if (c is MonoBehaviour)
				scripts.Add((MonoBehaviour)c);
		}

		// Awake (and OnEnable) now, or once the scene builder or Instantiate is done.
		internal static void Wake(MonoBehaviour mb)
		{
			if (defer > 0)
				pending.Add(mb);
			else
				mb.Wake();
		}

		static void EndDefer()
		{
			if (--defer > 0)
				return;
			MonoBehaviour[] waking = pending.ToArray();
			pending.Clear();
			foreach (MonoBehaviour mb in waking)
				if (!mb.awoken && mb.Alive)
				{
					Fill(mb, typeof(MonoBehaviour), 0);
					mb.Wake();
				}
		}

		// What Unity's deserializer does for scene and instantiated scripts: a null serialized string,
		// list, array or [Serializable] object comes out empty or as a new default instance.
		static void Fill(object o, Type stop, int depth)
		{
			for (Type t = o.GetType(); t != stop && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f) || typeof(Object).IsAssignableFrom(f.FieldType) || f.FieldType.IsValueType)
						continue;
					object v = f.GetValue(o);
					if (v == null)
					{
						Type ft = f.FieldType;
						if (ft == typeof(string))
							v = "";
						else if (ft.IsArray)
							v = Array.CreateInstance(ft.GetElementType(), 0);
						else if (depth < 7 && ft.GetConstructor(Type.EmptyTypes) != null)
							v = Activator.CreateInstance(ft);
						f.SetValue(o, v);
					}
					if (v != null && !(v is string) && !(v is IList) && depth < 7)
						Fill(v, typeof(object), depth + 1);
				}
		}

		public static IEnumerable<T> Live<T>()
		{
			for (int i = 0; i < comps.Count; i++)
			{
				Component c = comps[i];
				if (c is T && !c.destroyed && c.go.isActive)
					yield return (T)(object)c;
			}
		}

		// Objects built inside build are assets: no Awake/Start/Update, not found, kept across loads.
		public static GameObject Prefab(string name, Action<GameObject> build)
		{
			assetDepth++;
			try
			{
				GameObject root = new GameObject(name);
				build(root);
				return root;
			}
			finally
			{
				assetDepth--;
			}
		}

		internal static void Destroy(Object obj, float delay)
		{
			if ((object)obj != null)
				doomed.Add(new KeyValuePair<Object, double>(obj, Time.now + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			// A Transform is skipped silently, whereas Unity refuses to destroy a Transform
			// component and logs an error.
			if ((object)obj == null || obj.destroyed || obj is Transform)
				return;
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				foreach (Transform child in go.transform.children.ToArray())
					DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray())
					DestroyNow(c);
				go.transform.SetParent(null, false);
				go.transform.destroyed = true;
				go.destroyed = true;
				return;
			}
			Component comp = obj as Component;
			if (comp is MonoBehaviour)
				((MonoBehaviour)comp).Destroyed();
			obj.destroyed = true;
			if ((object)comp != null)
				comp.go.components.Remove(comp);
		}

		// Copies the whole hierarchy: objects, local poses and components; references into the copied
		// hierarchy point into the copy. The copy's scripts then wake.
		internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject;
			if (original is Component)
				source = ((Component)original).gameObject;
			if ((object)source == null)
			{
				Object clone = original.Clone();
				clone.name = original.name + "(Clone)";
				return clone;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> sources = new List<GameObject>();
			Collect(source.transform, sources);
			List<MonoBehaviour> woken = new List<MonoBehaviour>();
			List<Component> copied = new List<Component>();
			defer++;
			foreach (GameObject s in sources)
			{
				GameObject g = new GameObject(s.name);
				g.tag = s.tag;
				g.layer = s.layer;
				g.isActive = s.isActive;
				map[s] = g;
				map[s.transform] = g.transform;
				if (s != source)
					g.transform.SetParent((Transform)map[s.transform.parent], false);
				g.transform.localPosition = s.transform.localPosition;
				g.transform.localRotation = s.transform.localRotation;
				g.transform.localScale = s.transform.localScale;
			}
			GameObject root = (GameObject)map[source];
			root.name = source.name + "(Clone)";
			root.transform.position = place ? position : source.transform.position;
			root.transform.rotation = place ? rotation : source.transform.rotation;
			foreach (GameObject s in sources)
			{
				foreach (Component c in s.components)
				{
					if (c is Transform)
						continue;
					Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
					((GameObject)map[s]).Attach(copy);
					map[c] = copy;
					copied.Add(c);
				}
			}
			foreach (Component c in copied)
			{
				Component copy = (Component)map[c];
				CopyFields(c, copy, map, c is MonoBehaviour, typeof(Component));
				if (c is Behaviour)
					((Behaviour)copy).on = ((Behaviour)c).on;
				if (copy is MonoBehaviour && !copy.go.asset && copy.go.isActive)
					Wake((MonoBehaviour)copy);
			}
			EndDefer();
			return (Object)map[original];
		}

		static void Collect(Transform t, List<GameObject> into)
		{
			into.Add(t.gameObject);
			foreach (Transform child in t.children)
				Collect(child, into);
		}

		// Scripts copy their serialized fields (public or [SerializeField], of serializable types);
		// engine components and their plain helper objects copy every field.
		static void CopyFields(object from, object to, Dictionary<object, object> map, bool serialized, Type stop)
		{
			for (Type t = from.GetType(); t != stop && t != null; t = t.BaseType)
			{
				if (t == typeof(MonoBehaviour) || t == typeof(Behaviour))
					continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!serialized || IsSerialized(f))
						f.SetValue(to, CopyValue(f.GetValue(from), map, serialized));
			}
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
				return false;
			Type t = f.FieldType;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && SerializableElement(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return SerializableElement(t.GetGenericArguments()[0]);
			return SerializableElement(t);
		}

		static bool SerializableElement(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly)
				return true;
			return t.IsSerializable && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object CopyValue(object v, Dictionary<object, object> map, bool serialized)
		{
			if (v == null || v is string || v.GetType().IsValueType)
				return v;
			object mapped;
			if (map.TryGetValue(v, out mapped))
				return mapped;
			if (v is Object)
				return v;
			Type t = v.GetType();
			Array a = v as Array;
			if (a != null)
			{
				Array b = (Array)a.Clone();
				if (a.Rank == 1)
					for (int i = 0; i < a.Length; i++)
						b.SetValue(CopyValue(a.GetValue(i), map, serialized), i);
				return b;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v)
					list.Add(CopyValue(e, map, serialized));
				return list;
			}
			bool deep = serialized ? SerializableElement(t) : t.Assembly == typeof(Object).Assembly && !(v is Delegate);
			if (!deep)
				return v;
			object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true)
				: RuntimeHelpers.GetUninitializedObject(t);
			map[v] = copy;
			CopyFields(v, copy, map, serialized, typeof(object));
			return copy;
		}

		// Destroys everything and clears scenes, time, input, GUI record, prefs, physics, random and log.
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				DestroyNow(go);
			objects.Clear();
			comps.Clear();
			scripts.Clear();
			MonoBehaviour.ResetAll();
			scenes.Clear();
			loads.Clear();
			posts.Clear();
			doomed.Clear();
			pending.Clear();
			defer = assetDepth = steps = 0;
			fixedTime = 0;
			Time.Reset();
			Application.loadedLevelName = "";
			Application.loadedLevel = 0;
			Event.current = null;
			Input.ResetAll();
			GUI.ResetAll();
			Screen.ResetAll();
			AudioListener.volume = 1f;
			AudioListener.pause = false;
			PlayerPrefs.DeleteAll();
			Physics.ResetAll();
			Random.Reseed(0);
			log.Clear();
		}
	}
}
