// Stand-in for Unity 3's GUI and GUIUtility: immediate-mode controls; draws are recorded on Repaint, buttons answer the mouse-up event.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		// One thing a Repaint drew (host side, not Unity API).
		public class Draw
		{
			public string kind;
			public Rect rect;
			public string text;
			public string texture;
			public float alpha;
			public bool enabled;
		}

		public static List<Draw> drawn = new List<Draw>();
		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
		public static Color contentColor = Color.white;
		public static bool enabled = true;
		public static int depth;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		// Groups and scroll views: offset of their content and clip area, before GUI.matrix.
		static readonly Rect everywhere = new Rect(-1e6f, -1e6f, 2e6f, 2e6f);
		internal static Vector2 offset;
		static Rect clip = everywhere;
		static Stack<KeyValuePair<Vector2, Rect>> stack = new Stack<KeyValuePair<Vector2, Rect>>();

		internal static void BeginRepaint()
		{
			drawn.Clear();
		}

		internal static void ResetAll()
		{
			color = backgroundColor = contentColor = Color.white;
			enabled = true;
			depth = 0;
			matrix = Matrix4x4.identity;
			drawn.Clear();
			stack.Clear();
			offset = Vector2.zero;
			clip = everywhere;
		}

		public static void Label(Rect position, string text, GUIStyle style = null) { Show("label", position, new GUIContent(text), style); }
		public static void Label(Rect position, Texture image, GUIStyle style = null) { Show("label", position, new GUIContent(image), style); }
		public static void Label(Rect position, GUIContent content, GUIStyle style = null) { Show("label", position, content, style); }

		public static void Box(Rect position, string text, GUIStyle style = null) { Show("box", position, new GUIContent(text), style); }
		public static void Box(Rect position, Texture image, GUIStyle style = null) { Show("box", position, new GUIContent(image), style); }
		public static void Box(Rect position, GUIContent content, GUIStyle style = null) { Show("box", position, content, style); }

		/// <summary>
		/// scaleMode and alphaBlend are ignored here: the whole rect is recorded, whereas Unity
		/// fits the image into the rect according to the scale mode.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode = ScaleMode.StretchToFill, bool alphaBlend = true)
		{
			Record("texture", position, "", image);
		}

		public static bool Button(Rect position, string text, GUIStyle style = null) { return Button(position, new GUIContent(text), style); }
		public static bool Button(Rect position, Texture image, GUIStyle style = null) { return Button(position, new GUIContent(image), style); }

		/// <summary>
		/// Returns true on any MouseUp over the rect, with no check that the press began on this
		/// button, unlike Unity, which also needs the mouse to have gone down on it.
		/// </summary>
		public static bool Button(Rect position, GUIContent content, GUIStyle style = null)
		{
			Show("button", position, content, style);
			return enabled && Is(EventType.MouseUp) && Hit(position);
		}

		// True while the mouse button is held inside it.
		public static bool RepeatButton(Rect position, GUIContent content, GUIStyle style = null)
		{
			Show("button", position, content, style);
			bool held = Is(EventType.MouseDown) || Is(EventType.Repaint) && Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0);
			return enabled && held && Hit(position);
		}

		public static void BeginGroup(Rect position)
		{
			Push(position, Vector2.zero);
		}

		public static void EndGroup()
		{
			Pop();
		}

		// As Unity: content at viewRect's origin shows at position's origin, less the scroll (kept in range).
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar)
		{
			// Both scrollbar styles are ignored, and neither scrollbars nor mouse-wheel scrolling
			// happen in this stub, unlike Unity, which draws scrollbars when viewRect is larger
			// than position.
			scrollPosition.x = Mathf.Clamp(scrollPosition.x, 0, Mathf.Max(viewRect.width - position.width, 0));
			scrollPosition.y = Mathf.Clamp(scrollPosition.y, 0, Mathf.Max(viewRect.height - position.height, 0));
			Push(position, new Vector2(-scrollPosition.x - viewRect.x, -scrollPosition.y - viewRect.y));
			return scrollPosition;
		}

		public static void EndScrollView()
		{
			Pop();
		}

		static void Push(Rect area, Vector2 inner)
		{
			stack.Push(new KeyValuePair<Vector2, Rect>(offset, clip));
			Rect g = Local(area);
			float x0 = Mathf.Max(g.xMin, clip.xMin), y0 = Mathf.Max(g.yMin, clip.yMin);
			float x1 = Mathf.Min(g.xMax, clip.xMax), y1 = Mathf.Min(g.yMax, clip.yMax);
			clip = new Rect(x0, y0, Mathf.Max(x1 - x0, 0), Mathf.Max(y1 - y0, 0));
			offset = new Vector2(g.x + inner.x, g.y + inner.y);
		}

		static void Pop()
		{
			KeyValuePair<Vector2, Rect> top = stack.Pop();
			offset = top.Key;
			clip = top.Value;
		}

		static bool Is(EventType type)
		{
			return Event.current != null && Event.current.type == type;
		}

		static Rect Local(Rect r)
		{
			return new Rect(r.x + offset.x, r.y + offset.y, r.width, r.height);
		}

		// The mouse, taken back through GUI.matrix, inside the clip area and the rect.
		static bool Hit(Rect r)
		{
			Vector2 m = Event.current.mousePosition;
			Vector3 p = matrix.inverse.MultiplyPoint(new Vector3(m.x, m.y, 0));
			Vector2 q = new Vector2(p.x, p.y);
			return clip.Contains(q) && Local(r).Contains(q);
		}

		static void Show(string kind, Rect position, GUIContent content, GUIStyle style)
		{
			Texture image = content.image;
			if (image == null && style != null)
				image = style.normal.background;
			Record(kind, position, content.text, image);
		}

		static void Record(string kind, Rect position, string text, Texture image)
		{
			if (!Is(EventType.Repaint))
				return;
			Rect g = Local(position);
			if (g.xMax <= clip.xMin || g.xMin >= clip.xMax || g.yMax <= clip.yMin || g.yMin >= clip.yMax)
				return;
			// Screen rect: the bounds of the four corners through GUI.matrix.
			float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
			for (int i = 0; i < 4; i++)
			{
				Vector3 p = matrix.MultiplyPoint(new Vector3(i % 2 == 0 ? g.xMin : g.xMax, i < 2 ? g.yMin : g.yMax, 0));
				x0 = Mathf.Min(x0, p.x);
				y0 = Mathf.Min(y0, p.y);
				x1 = Mathf.Max(x1, p.x);
				y1 = Mathf.Max(y1, p.y);
			}
			drawn.Add(new Draw
			{
				kind = kind,
				rect = new Rect(x0, y0, x1 - x0, y1 - y0),
				text = text ?? "",
				texture = image != null ? image.name : null,
				alpha = color.a * contentColor.a,
				enabled = enabled
			});
		}
	}

	public static class GUIUtility
	{
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
		{
			AroundPivot(Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scale.x, scale.y, 1)), pivotPoint);
		}

		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			AroundPivot(Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, 0, angle), Vector3.one), pivotPoint);
		}

		// matrix = T(pivot) * m * T(-pivot) * matrix, the pivot taken out of the current group first.
		static void AroundPivot(Matrix4x4 m, Vector2 pivotPoint)
		{
			Vector3 p = new Vector3(pivotPoint.x + GUI.offset.x, pivotPoint.y + GUI.offset.y, 0);
			GUI.matrix = Matrix4x4.TRS(p, Quaternion.identity, Vector3.one) * m * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}
}
