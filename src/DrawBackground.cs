/*
 * Draws the current level's loading background at GUI depth 2, beneath the controls screen.
 */
using UnityEngine;

public class DrawBackground : MonoBehaviour
{
	void OnGUI()
	{
		GUI.depth = 2;
		
		if (LevelLoadingScreen.level != null)
			GUI.DrawTexture(Master2D.Rectangle("BACKGROUND"), LevelLoadingScreen.level.loadingScreenBackground);
	}
}
