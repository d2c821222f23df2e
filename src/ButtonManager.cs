using UnityEngine;

// Buttons of the layout (Master2D) with their sounds: btn_back when the mouse comes over one,
// btn_next (or btn_back for a back button) when one is clicked.
public static class ButtonManager
{
	private static string hovered;

	public static bool Button(string id, GUIContent content)
	{
		return Button(id, content, Master2D.Style(id, 0, 0), false);
	}

	public static bool Button(string id, GUIContent content, int fontSize)
	{
		GUIStyle style = new GUIStyle(Master2D.Style(id, 0, 0));
		style.fontSize = fontSize;
		return Button(id, content, style, false);
	}

	public static bool Button(string id, GUIContent content, bool backSound)
	{
		return Button(id, content, Master2D.Style(id, 0, 0), backSound);
	}

	// The element's image is the button.
	public static bool ArrowButton(string id)
	{
		return Button(id, Master2D.Content(id), Master2D.Style(id, 0, 0), false);
	}

	// The selected tab: shown like its button, but not clickable.
	public static void Tab(string id, GUIContent content)
	{
		GUI.Label(Master2D.Rectangle(id), content, Master2D.Style(id, 0, 0));
	}

	// Draws the texture, tinted with hover while the mouse is over it.
	public static bool DrawImageButton(Rect rect, string id, Texture2D texture, Color hover)
	{
		bool over = CheckHover(rect, id);
		Color color = GUI.color;
		if (over)
			GUI.color = color * hover;
		GUI.DrawTexture(rect, texture);
		GUI.color = color;
		return Clicked(GUI.Button(rect, GUIContent.none, GUIStyle.none), false);
	}

	static bool Button(string id, GUIContent content, GUIStyle style, bool backSound)
	{
		Rect rect = Master2D.Rectangle(id);
		CheckHover(rect, id);
		return Clicked(GUI.Button(rect, content, style), backSound);
	}

	static bool Clicked(bool clicked, bool backSound)
	{
		if (clicked)
			ManagedAudio.GetClip(backSound ? "btn_back" : "btn_next").PlayOnce();
		return clicked;
	}

	// Plays the hover sound once as the mouse enters; true while it is over the button.
	static bool CheckHover(Rect rect, string id)
	{
		bool over = GUI.enabled && rect.Contains(Event.current.mousePosition);
		if (Event.current.type == EventType.Repaint)
		{
			if (over && hovered != id)
			{
				hovered = id;
				ManagedAudio.GetClip("btn_back").PlayOnce();
			}
			else if (!over && hovered == id)
			{
				hovered = null;
			}
		}
		return over;
	}
}
