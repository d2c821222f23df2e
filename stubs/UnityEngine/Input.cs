// Stand-in for Unity 3's Input: axes, buttons and the mouse as the host sets them, frame by frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static Vector2 guiMouse;
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		static HashSet<string> pressed = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
		static List<Vector2> clicks = new List<Vector2>();
		static bool clicked;
		static List<Event> events = new List<Event>();

		// Screen pixels, origin bottom-left.
		public static Vector3 mousePosition
		{
			get { return new Vector3(guiMouse.x, Screen.height - guiMouse.y, 0); }
		}

		/// <summary>
		/// Returns the value the host set, unsmoothed, or 0 for an axis never set, unlike Unity,
		/// which smooths GetAxis and throws for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			float v;
			axes.TryGetValue(axisName, out v);
			return v;
		}

		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

		// A press lasts one frame: down (and held) that frame, up the next.
		public static bool GetButton(string buttonName) { return down.Contains(buttonName); }
		public static bool GetButtonDown(string buttonName) { return down.Contains(buttonName); }
		public static bool GetButtonUp(string buttonName) { return up.Contains(buttonName); }

		// A click goes down and up within its frame.
		public static bool GetMouseButton(int button) { return clicked && button == 0; }
		public static bool GetMouseButtonDown(int button) { return clicked && button == 0; }
		public static bool GetMouseButtonUp(int button) { return clicked && button == 0; }

		internal static void HostMouse(Vector2 guiPos)
		{
			guiMouse = guiPos;
		}

		internal static void HostClick(Vector2 guiPos)
		{
			clicks.Add(guiPos);
		}

		internal static void HostPress(string button)
		{
			pressed.Add(button);
		}

		internal static void HostAxis(string axis, float value)
		{
			axes[axis] = value;
		}

		internal static void NextFrame()
		{
			up = down;
			down = pressed;
			pressed = new HashSet<string>();
			events = new List<Event>();
			clicked = clicks.Count > 0;
			foreach (Vector2 p in clicks)
			{
				guiMouse = p;
				events.Add(new Event { type = EventType.MouseDown });
				events.Add(new Event { type = EventType.MouseUp });
			}
			clicks.Clear();
		}

		internal static List<Event> TakeEvents()
		{
			List<Event> taken = events;
			events = new List<Event>();
			return taken;
		}

		internal static void ResetAll()
		{
			guiMouse = Vector2.zero;
			axes.Clear();
			pressed.Clear();
			down.Clear();
			up.Clear();
			clicks.Clear();
			clicked = false;
			events = new List<Event>();
		}
	}
}
