using UnityEngine;

/// <summary>
/// Draws the map of the track at the MINIMAP element, with a dot for each racer placed by its x/z
/// position within the bounds of the course's waypoints; the player's dot is drawn last, on top.
/// </summary>
public class MinimapDisplay : MonoBehaviour
{
	public Texture2D map;
	public Texture2D playerDot;
	public Texture2D racerDot;
	public float dotSize = 10.0f;
	public string element = "MINIMAP";
	
	[HideInInspector]
	public float alpha = 0.0f;
	
	//x/z bounds of the course
	Rect course;
	
	void Start()
	{
		float minX = Mathf.Infinity, minZ = Mathf.Infinity, maxX = -Mathf.Infinity, maxZ = -Mathf.Infinity;
		
		foreach (Waypoint w in FindObjectsOfType(typeof(Waypoint)))
		{
			Vector3 p = w.transform.position;
			minX = Mathf.Min(minX, p.x);
			maxX = Mathf.Max(maxX, p.x);
			minZ = Mathf.Min(minZ, p.z);
			maxZ = Mathf.Max(maxZ, p.z);
		}
		
		course = new Rect(minX, minZ, Mathf.Max(maxX - minX, 1.0f), Mathf.Max(maxZ - minZ, 1.0f));
	}
	
	void OnGUI()
	{
		// Drawn below the HUD's results and popups.
		GUI.depth = 2;
		
		if (Event.current.type != EventType.Repaint || alpha <= 0.0f)
		{
			return;
		}
		
		GUI.color = new Color(1.0f, 1.0f, 1.0f, alpha);
		Rect area = Master2D.Rectangle(element);
		GUI.DrawTexture(area, map);
		
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("Racer"))
		{
			DrawDot(area, go.transform.position, racerDot);
		}
		
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("Player"))
		{
			DrawDot(area, go.transform.position, playerDot);
		}
		
		GUI.color = Color.white;
	}
	
	// North (+z) is up on the map.
	void DrawDot(Rect area, Vector3 p, Texture2D dot)
	{
		float x = area.x + (p.x - course.x) / course.width * area.width;
		float y = area.yMax - (p.z - course.y) / course.height * area.height;
		GUI.DrawTexture(new Rect(x - dotSize * 0.5f, y - dotSize * 0.5f, dotSize, dotSize), dot);
	}
}
