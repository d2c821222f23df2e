// The host's commands: frames, click, key, axis, screen, cars, sounds (README lists them).
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Turns one text command into host calls; commands that only act return an empty string and the
/// report commands return their listing.
/// </summary>
public static class Game
{
	/// <summary>
	/// Invariant culture, so axis values parse, and numbers print, with a dot whatever the
	/// machine's locale.
	/// </summary>
	static readonly CultureInfo inv = CultureInfo.InvariantCulture;

	public static void Boot()
	{
		// The host is reset before scenes are registered, and the first scene starts only after
		// both registration and the web page are in place.
		Host.Reset();
		Scenes.Register();
		WebPage.Attach();
		Host.Start("_LoadingScreen");
	}

	public static string Run(string line)
	{
		// Runs of spaces count as one separator, and a blank line yields no words and no output.
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0)
			return "";
		switch (w[0])
		{
			case "frames":
				// A missing or non-numeric argument throws, and the exception leaves Run uncaught.
				Host.Frames(int.Parse(w[1]));
				return "";
			case "click":
				Rect r = Target(w);
				// Click and key each run one frame afterwards, so their effect shows in the next
				// screen listing; axis runs none.
				Host.Click(r.center.x, r.center.y);
				Host.Frame();
				return "";
			case "key":
				Host.Press(w[1]);
				Host.Frame();
				return "";
			case "axis":
				Host.SetAxis(w[1], float.Parse(w[2], inv));
				return "";
			case "screen":
				return ScreenText();
			case "cars":
				return CarsText();
			case "sounds":
				return SoundsText();
			default:
				return "unknown command: " + w[0] + "\n";
		}
	}

	// The middle of a layout element, of one of its cells, or of the n-th button drawn in it (the
	// track dots are laid out by the screen, not the layout: "click DOT_AREA 1" is the second dot).
	static Rect Target(string[] w)
	{
		// Four words: an element and two numbers naming one of its cells.
		if (w.Length >= 4)
			return Master2D.Rectangle(w[1], int.Parse(w[2]), int.Parse(w[3]));
		Rect area = Master2D.Rectangle(w[1]);
		if (w.Length == 3)
		{
			// Buttons whose centre lies inside the area, sorted by x so the index counts from the
			// left.
			GUI.Draw[] inside = Host.Drawn.Where(d => d.kind == "button" && area.Contains(d.rect.center)).OrderBy(d => d.rect.x).ToArray();
			return inside[int.Parse(w[2])].rect;
		}
		return area;
	}

	static string ScreenText()
	{
		StringBuilder s = new StringBuilder("scene: " + Application.loadedLevelName + "\n");
		foreach (GUI.Draw d in Host.Drawn)
		{
			// Fully transparent draws are left out; partly transparent ones show their alpha to
			// two decimals.
			if (d.alpha <= 0f)
				continue;
			s.Append("  " + d.kind);
			// Newlines in the text are escaped so each draw stays on one output line.
			if (!string.IsNullOrEmpty(d.text))
				s.Append(" \"" + d.text.Replace("\n", "\\n") + "\"");
			if (d.texture != null)
				s.Append(" [" + d.texture + "]");
			if (!d.enabled)
				s.Append(" (disabled)");
			if (d.alpha < 1f)
				s.Append(" alpha " + d.alpha.ToString("0.00", inv));
			s.Append("\n");
		}
		foreach (HUDIcon icon in Host.Live<HUDIcon>())
		{
			if (icon.alpha > 0f && icon.texture != null)
				s.Append("  icon " + icon.name + " [" + icon.texture.name + "] frame " + icon.frame + " alpha " + icon.alpha.ToString("0.00", inv) + "\n");
		}
		return s.ToString();
	}

	static string CarsText()
	{
		StringBuilder s = new StringBuilder();
		// Cars tagged Player come before those tagged Racer; a car without a rigidbody reports
		// speed 0.
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("Player").Concat(GameObject.FindGameObjectsWithTag("Racer")))
		{
			Vector3 p = go.transform.position;
			float speed = go.rigidbody != null ? go.rigidbody.velocity.magnitude : 0f;
			s.Append(go.name + " " + go.tag + " at (" + p.x.ToString("0.0", inv) + ", " + p.y.ToString("0.0", inv) + ", " + p.z.ToString("0.0", inv) + ") speed " + speed.ToString("0.0", inv));
			RacePosition rp = go.GetComponent<RacePosition>();
			if (rp != null)
				s.Append(" rank " + rp.currentRank + " lap " + rp.currentLap);
			s.Append("\n");
		}
		return s.ToString();
	}

	static string SoundsText()
	{
		StringBuilder s = new StringBuilder();
		// Only sources that are playing and have a clip are listed.
		foreach (AudioSource a in Host.Live<AudioSource>())
		{
			if (a.isPlaying && a.clip != null)
				s.Append(a.clip.name + " volume " + a.volume.ToString("0.00", inv) + " pitch " + a.pitch.ToString("0.00", inv) + (a.loop ? " loop" : "") + " on " + a.gameObject.name + "\n");
		}
		return s.ToString();
	}
}
