using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

// One element of the 2D layout, in the reference resolution (Master2D.referenceWidth/Height).
public class Element2D
{
	public class Rotation
	{
		// Degrees clockwise around the element's centre.
		public float angle;
	}

	public string id;
	public Rect rect;
	public int columns = 1;
	public int rows = 1;
	public Vector2 cellSize;
	public Texture2D image;
	public GUIStyle style = new GUIStyle();
	public Rotation rotation = new Rotation();
}

// The 2D layout of every screen, read from Resources/layout.txt: one element a line,
// "ID x y width height" in a 960x600 screen, then optional key=value settings:
// cols=N rows=N cell=WxH (default: the rect split evenly), image=texture path,
// font=size, align=TextAnchor name, angle=degrees. Rects are scaled to the real screen.
public static class Master2D
{
	public const float referenceWidth = 960f;
	public const float referenceHeight = 600f;

	private static Dictionary<string, Element2D> elements;
	private static List<MonoBehaviour> subscribers = new List<MonoBehaviour>();
	private static int screenWidth;
	private static int screenHeight;
	private static Dictionary<string, float> repeatTimes = new Dictionary<string, float>();

	public static bool HasElement2D(string id)
	{
		Load();
		return elements.ContainsKey(id);
	}

	public static Element2D GetElement2D(string id)
	{
		Load();
		CheckResolution();
		return elements[id];
	}

	public static Rect Rectangle(string id)
	{
		return Scale(GetElement2D(id).rect);
	}

	public static Rect Rectangle(string id, int column, int row)
	{
		Element2D e = GetElement2D(id);
		return Scale(new Rect(e.rect.x + column * e.cellSize.x, e.rect.y + row * e.cellSize.y, e.cellSize.x, e.cellSize.y));
	}

	// All the cells of a row as one rect.
	public static Rect RectangleRow(string id, int row)
	{
		Element2D e = GetElement2D(id);
		return Scale(new Rect(e.rect.x, e.rect.y + row * e.cellSize.y, e.columns * e.cellSize.x, e.cellSize.y));
	}

	public static int GetColumnCount(string id)
	{
		return GetElement2D(id).columns;
	}

	public static int GetRowCount(string id)
	{
		return GetElement2D(id).rows;
	}

	// Every cell of an element shares its style.
	public static GUIStyle Style(string id, int column, int row)
	{
		return GetElement2D(id).style;
	}

	public static GUIContent Content(string id)
	{
		return new GUIContent(GetElement2D(id).image);
	}

	// Draws the element's image, turned by its rotation.
	public static void Image(string id)
	{
		Element2D e = GetElement2D(id);
		if (e.image == null)
			return;
		Rect r = Rectangle(id);
		if (e.rotation.angle == 0f)
		{
			GUI.DrawTexture(r, e.image);
			return;
		}
		Matrix4x4 saved = GUI.matrix;
		GUIUtility.RotateAroundPivot(e.rotation.angle, r.Center());
		GUI.DrawTexture(r, e.image);
		GUI.matrix = saved;
	}

	public static void TextWithDropShadow(string id, string text, GUIStyle style, Color shadow, Vector2 offset)
	{
		TextWithDropShadow(Rectangle(id), text, style, shadow, offset);
	}

	public static void TextWithDropShadow(Rect rect, string text, GUIStyle style, Color shadow, Vector2 offset)
	{
		TextWithOutline(rect, text, style, shadow, new Vector2[] { offset });
	}

	// The text once in the outline colour at each offset, then in GUI.color on top.
	public static void TextWithOutline(Rect rect, string text, GUIStyle style, Color outline, Vector2[] offsets)
	{
		Color color = GUI.color;
		// The outline fades along with the text.
		outline.a *= color.a;
		GUI.color = outline;
		foreach (Vector2 o in offsets)
			GUI.Label(new Rect(rect.x + o.x, rect.y + o.y, rect.width, rect.height), text, style);
		GUI.color = color;
		GUI.Label(rect, text, style);
	}

	// True on the press, then after delay every interval while the button is held.
	public static bool RepeatButton(string id, float delay, float interval)
	{
		bool held = GUI.RepeatButton(Rectangle(id), Content(id), Style(id, 0, 0));
		float now = Time.realtimeSinceStartup;
		EventType type = Event.current.type;
		if (!held)
		{
			if (type == EventType.Repaint)
				repeatTimes.Remove(id);
			return false;
		}
		float next;
		if (!repeatTimes.TryGetValue(id, out next))
		{
			repeatTimes[id] = now + delay;
			return true;
		}
		if (type == EventType.Repaint && now >= next)
		{
			repeatTimes[id] = next + interval;
			return true;
		}
		return false;
	}

	// The behaviour gets OnResolutionChanged when the screen size changes.
	public static void SubscribeToResolutionUpdates(MonoBehaviour behaviour)
	{
		subscribers.Add(behaviour);
	}

	static void CheckResolution()
	{
		if (Screen.width == screenWidth && Screen.height == screenHeight)
			return;
		screenWidth = Screen.width;
		screenHeight = Screen.height;
		subscribers.RemoveAll(s => s == null);
		foreach (MonoBehaviour s in subscribers.ToArray())
			s.SendMessage("OnResolutionChanged", SendMessageOptions.DontRequireReceiver);
	}

	static Rect Scale(Rect r)
	{
		float sx = Screen.width / referenceWidth;
		float sy = Screen.height / referenceHeight;
		return new Rect(r.x * sx, r.y * sy, r.width * sx, r.height * sy);
	}

	static float Number(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	static void Load()
	{
		if (elements != null)
			return;
		elements = new Dictionary<string, Element2D>();
		screenWidth = Screen.width;
		screenHeight = Screen.height;
		TextAsset asset = (TextAsset)Resources.Load("layout");
		foreach (string line in asset.text.Split('\n'))
		{
			string[] parts = line.Trim().Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0 || parts[0].StartsWith("#"))
				continue;
			Element2D e = new Element2D();
			e.id = parts[0];
			e.rect = new Rect(Number(parts[1]), Number(parts[2]), Number(parts[3]), Number(parts[4]));
			e.style.alignment = TextAnchor.MiddleCenter;
			e.style.normal.textColor = Color.white;
			bool cellGiven = false;
			for (int i = 5; i < parts.Length; i++)
			{
				string key = parts[i].Substring(0, parts[i].IndexOf('='));
				string value = parts[i].Substring(key.Length + 1);
				switch (key)
				{
					case "cols": e.columns = int.Parse(value); break;
					case "rows": e.rows = int.Parse(value); break;
					case "cell":
						string[] wh = value.Split('x');
						e.cellSize = new Vector2(Number(wh[0]), Number(wh[1]));
						cellGiven = true;
						break;
					case "image": e.image = (Texture2D)Resources.Load(value, typeof(Texture2D)); break;
					case "font": e.style.fontSize = int.Parse(value); break;
					case "align": e.style.alignment = (TextAnchor)System.Enum.Parse(typeof(TextAnchor), value); break;
					case "angle": e.rotation.angle = Number(value); break;
					default: Debug.LogWarning("Unknown layout setting " + parts[i]); break;
				}
			}
			if (!cellGiven)
				e.cellSize = new Vector2(e.rect.width / e.columns, e.rect.height / e.rows);
			elements[e.id] = e;
		}
	}
}
