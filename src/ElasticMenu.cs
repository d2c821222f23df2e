/*
 * AddButton appends a texture with scale 1 and speed 0, and Clear empties all three lists, so they
 * stay index-aligned. Each Update moves every scale on a damped spring toward selectedScale for
 * the selection and 1 for the rest. OnGUI draws button i at that scale around the centre of cell
 * (i, 0) of element2D, and a click selects it.
 */
using UnityEngine;
using System.Collections.Generic;

// A row of image buttons, one in each of the layout element's cells;
// the selected one grows on a spring, so it overshoots and wobbles into place.
public class ElasticMenu : MonoBehaviour
{
	public string element2D = "CAR_MENU";
	public float selectedScale = 1.3f;
	public float stiffness = 300f;
	public float damping = 12f;
	public Color hoverColor = new Color(0.7f, 1f, 0.8f, 1f);

	private List<Texture2D> buttons = new List<Texture2D>();
	private List<float> scales = new List<float>();
	private List<float> speeds = new List<float>();
	private int _selection = 0;

	public int selection
	{
		get { return _selection; }
		set { _selection = value; }
	}

	public void Clear()
	{
		buttons.Clear();
		scales.Clear();
		speeds.Clear();
	}

	public void AddButton(Texture2D texture)
	{
		buttons.Add(texture);
		scales.Add(1f);
		speeds.Add(0f);
	}

	void Update()
	{
		float dt = Time.deltaTime;
		for (int i = 0; i < buttons.Count; i++)
		{
			float target = i == _selection ? selectedScale : 1f;
			// Speed changes first by stiffness times the gap minus damping times speed, then scale
			// moves by the new speed.
			speeds[i] += (stiffness * (target - scales[i]) - damping * speeds[i]) * dt;
			scales[i] += speeds[i] * dt;
		}
	}

	void OnGUI()
	{
		for (int i = 0; i < buttons.Count; i++)
		{
			Rect cell = Master2D.Rectangle(element2D, i, 0);
			Vector2 centre = cell.Center();
			float w = cell.width * scales[i];
			float h = cell.height * scales[i];
			Rect r = new Rect(centre.x - w * 0.5f, centre.y - h * 0.5f, w, h);
			if (ButtonManager.DrawImageButton(r, element2D + i, buttons[i], hoverColor))
				_selection = i;
		}
	}
}
