// Stand-in for Unity 3's Event and EventType: the GUI event OnGUI is handling.
namespace UnityEngine
{
	public enum EventType { MouseDown, MouseUp, MouseDrag, KeyDown, KeyUp, Repaint, Layout, Used }

	public class Event
	{
		public static Event current { get; set; }

		public EventType type;
		// GUI coordinates (origin top-left); a new event starts at the mouse's current place.
		public Vector2 mousePosition = Input.guiMouse;
		public int button;

		public void Use()
		{
			type = EventType.Used;
		}
	}
}
