// Stand-in for Unity 3's MonoBehaviour: messages found by name, coroutines, Invoke; the frame loop's scheduler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		const int AWAKE = 0, START = 1, FIXEDUPDATE = 2, UPDATE = 3, LATEUPDATE = 4, ONGUI = 5, ONENABLE = 6, ONDISABLE = 7, ONDESTROY = 8;
		static readonly string[] hookNames = { "Awake", "Start", "FixedUpdate", "Update", "LateUpdate", "OnGUI", "OnEnable", "OnDisable", "OnDestroy" };
		static Dictionary<Type, MethodInfo[]> hookCache = new Dictionary<Type, MethodInfo[]>();
		static Dictionary<string, List<MethodInfo>> methodCache = new Dictionary<string, List<MethodInfo>>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		static long yields;
		static List<Invoker> invokes = new List<Invoker>();

		class Invoker
		{
			public MonoBehaviour owner;
			public string name;
			public double at;
			public float rate;
		}

		readonly MethodInfo[] hooks;
		internal bool awoken, started;
		internal int guiDepth;
		public bool useGUILayout = true;

		public MonoBehaviour()
		{
			if (!hookCache.TryGetValue(GetType(), out hooks))
			{
				hooks = new MethodInfo[hookNames.Length];
				for (int i = 0; i < hooks.Length; i++)
					foreach (MethodInfo m in Methods(GetType(), hookNames[i]))
						if (m.GetParameters().Length == 0)
						{
							hooks[i] = m;
							break;
						}
				hookCache[GetType()] = hooks;
			}
		}

		// The script's methods of that name, any visibility, most derived first.
		static List<MethodInfo> Methods(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			List<MethodInfo> found;
			if (methodCache.TryGetValue(key, out found))
				return found;
			found = new List<MethodInfo>();
			for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
						found.Add(m);
			methodCache[key] = found;
			return found;
		}

		// Numbers are converted to the parameter's type, as Unity does for messages.
		static bool Fit(object value, Type type, out object result)
		{
			result = value;
			if (value == null)
				return !type.IsValueType;
			if (type.IsInstanceOfType(value))
				return true;
			if (!(value is IConvertible) || !(type.IsPrimitive || type.IsEnum))
				return false;
			try
			{
				result = type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		object Run(MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(this, args);
			}
			catch (Exception e)
			{
				Host.Fail(e, GetType().Name + "." + m.Name);
				return null;
			}
		}

		void Call(int hook)
		{
			if (hooks[hook] != null)
				Run(hooks[hook], null);
		}

		// A message with a value goes to a one-parameter method that takes it, else to one without
		// parameters; an IEnumerator result starts as a coroutine.
		internal bool Message(string name, object value, bool hasValue)
		{
			MethodInfo chosen = null;
			object[] args = null;
			foreach (MethodInfo m in Methods(GetType(), name))
			{
				ParameterInfo[] p = m.GetParameters();
				object v;
				if (p.Length == 1 && hasValue && Fit(value, p[0].ParameterType, out v))
				{
					chosen = m;
					args = new object[] { v };
					break;
				}
				if (p.Length == 0 && chosen == null)
					chosen = m;
			}
			if (chosen == null)
				return false;
			IEnumerator routine = Run(chosen, args) as IEnumerator;
			if (routine != null)
				StartCoroutine(routine);
			return true;
		}

		internal bool Alive
		{
			get { return !destroyed && !go.destroyed && go.isActive && !go.asset; }
		}

		internal bool Ready
		{
			get { return awoken && on && Alive; }
		}

		internal void Wake()
		{
			awoken = true;
			Call(AWAKE);
			if (on && Alive)
				Call(ONENABLE);
		}

		internal void Activated()
		{
			if (!awoken)
				Host.Wake(this);
			else if (on)
				Call(ONENABLE);
		}

		internal void Deactivated()
		{
			if (awoken && on)
				Call(ONDISABLE);
			StopAllCoroutines();
		}

		internal void Destroyed()
		{
			if (awoken)
			{
				if (on && go.isActive)
					Call(ONDISABLE);
				Call(ONDESTROY);
			}
			StopAllCoroutines();
			CancelInvoke();
		}

		internal override void Toggled()
		{
			if (awoken && Alive)
				Call(on ? ONENABLE : ONDISABLE);
		}

		internal void DoStart()
		{
			started = true;
			if (hooks[START] == null)
				return;
			IEnumerator routine = Run(hooks[START], null) as IEnumerator;
			if (routine != null)
				StartCoroutine(routine);
		}

		internal bool HasGUI
		{
			get { return hooks[ONGUI] != null; }
		}

		// GUI state starts fresh for each script; the depth it sets orders the next frame's drawing.
		internal void DoGUI()
		{
			if (!Ready)
				return;
			GUI.depth = guiDepth;
			GUI.matrix = Matrix4x4.identity;
			GUI.color = Color.white;
			GUI.enabled = true;
			Call(ONGUI);
			guiDepth = GUI.depth;
		}

		// FixedUpdate, Update or LateUpdate on every started, enabled script of an active object.
		internal static void CallAll(string hookName)
		{
			int hook = Array.IndexOf(hookNames, hookName);
			List<MonoBehaviour> scripts = Host.scripts;
			for (int i = 0, n = scripts.Count; i < n; i++)
			{
				MonoBehaviour s = scripts[i];
				if (s.started && s.hooks[hook] != null && s.Ready)
					s.Call(hook);
			}
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Begin(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartNamed(methodName, null, false);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			return StartNamed(methodName, value, true);
		}

		Coroutine StartNamed(string methodName, object value, bool hasValue)
		{
			foreach (MethodInfo m in Methods(GetType(), methodName))
			{
				if (!typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
					continue;
				ParameterInfo[] p = m.GetParameters();
				object[] args = null;
				if (p.Length == 1)
				{
					object v;
					if (!hasValue)
						v = p[0].ParameterType.IsValueType ? Activator.CreateInstance(p[0].ParameterType) : null;
					else if (!Fit(value, p[0].ParameterType, out v))
						continue;
					args = new object[] { v };
				}
				return Begin(Run(m, args) as IEnumerator, methodName);
			}
			Debug.LogError("Coroutine '" + methodName + "' couldn't be started! (" + GetType().Name + ")");
			return new Coroutine { done = true };
		}

		// Runs at once up to the first yield.
		Coroutine Begin(IEnumerator routine, string name)
		{
			Coroutine c = new Coroutine { owner = this, body = routine, name = name };
			if (routine == null || !Alive)
			{
				if (routine != null)
					Debug.LogError("Coroutine couldn't be started because the game object '" + go.name + "' is inactive!");
				c.done = true;
				return c;
			}
			routines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			c.inner = null;
			bool more = false;
			try
			{
				more = c.body.MoveNext();
			}
			catch (Exception e)
			{
				string n = c.body.GetType().Name;
				Host.Fail(e, c.owner.GetType().Name + "." + (c.name ?? (n.StartsWith("<") ? n.Substring(1, n.IndexOf('>') - 1) : n)));
			}
			if (c.done)
				return;
			if (!more)
			{
				Finish(c);
				return;
			}
			object y = c.body.Current;
			c.wait = y;
			c.frame = Time.frameCount;
			c.step = Host.steps;
			c.seq = ++yields;
			c.innerOwned = false;
			if (y is WaitForSeconds)
				c.until = Time.now + ((WaitForSeconds)y).seconds;
			else if (y is IEnumerator)
			{
				c.inner = c.owner.Begin((IEnumerator)y, null);
				c.innerOwned = true;
			}
			else if (y is Coroutine)
				c.inner = (Coroutine)y;
			if (c.inner != null && !c.inner.done)
				c.inner.waiters.Add(c);
		}

		// Whoever waits on a finished coroutine resumes at once.
		static void Finish(Coroutine c)
		{
			c.done = true;
			foreach (Coroutine w in c.waiters.ToArray())
				if (!w.done && w.inner == c && w.owner.Alive)
					Step(w);
		}

		static void Stop(Coroutine c)
		{
			c.done = c.stopped = true;
			if (c.innerOwned && c.inner != null)
				Stop(c.inner);
		}

		// Resumes what waits for this phase: after a physics step (WaitForFixedUpdate) or in the
		// Update phase (null, numbers, WaitForSeconds, and finished inner coroutines).
		internal static void RunRoutines(bool fixedStep)
		{
			foreach (Coroutine c in routines.OrderBy(r => r.seq).ToArray())
			{
				if (c.done)
					continue;
				if (!c.owner.Alive)
				{
					Stop(c);
					continue;
				}
				bool ready;
				if (fixedStep)
					ready = c.wait is WaitForFixedUpdate && c.step < Host.steps;
				else if (c.inner != null)
					ready = c.inner.done && !c.inner.stopped && c.frame < Time.frameCount;
				else if (c.wait is WaitForFixedUpdate)
					ready = false;
				else if (c.wait is WaitForSeconds)
					ready = c.frame < Time.frameCount && Time.now >= c.until - 1e-5;
				else
					ready = c.frame < Time.frameCount;
				if (ready)
					Step(c);
			}
			if (!fixedStep)
				routines.RemoveAll(c => c.done);
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in routines)
				if ((object)c.owner == this && c.name == methodName && !c.done)
					Stop(c);
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in routines)
				if ((object)c.owner == this)
					c.done = c.stopped = true;
		}

		public void Invoke(string methodName, float time)
		{
			invokes.Add(new Invoker { owner = this, name = methodName, at = Time.now + time, rate = -1f });
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			invokes.Add(new Invoker { owner = this, name = methodName, at = Time.now + time, rate = repeatRate });
		}

		public void CancelInvoke()
		{
			invokes.RemoveAll(v => (object)v.owner == this);
		}

		public void CancelInvoke(string methodName)
		{
			invokes.RemoveAll(v => (object)v.owner == this && v.name == methodName);
		}

		public bool IsInvoking(string methodName)
		{
			return invokes.Exists(v => (object)v.owner == this && v.name == methodName);
		}

		internal static void RunInvokes()
		{
			foreach (Invoker v in invokes.ToArray())
			{
				if (!invokes.Contains(v) || !v.owner.Alive || Time.now < v.at - 1e-5)
					continue;
				if (v.rate > 0f)
					v.at += v.rate;
				else
					invokes.Remove(v);
				v.owner.Message(v.name, null, false);
			}
			invokes.RemoveAll(v => v.owner.destroyed);
		}

		internal static void ResetAll()
		{
			routines.Clear();
			invokes.Clear();
		}
	}
}
