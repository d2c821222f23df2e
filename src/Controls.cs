/*
 * Shows a controls help screen whenever the component is enabled, optionally with back-to-game and
 * quit buttons. Start fetches the translator and, if a HUD-tagged object exists, its HUD
 * components. OnGUI draws the key layout every time. It adds the buttons only when both HUD
 * components exist and no popup is open. Toggle flips visibility and pause state together, so
 * closing the screen also unpauses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//class represting the screen listing control schemes, and initiates quitting the game
public class Controls : MonoBehaviour
{
	public GUIStyle controlExplanation;
	public GUIStyle wideControl;
	public GUIStyle smallControl;	
	public GUIStyle button;
	
	Translator translator;
	HUD hud;
	HUDGUI hudGUI;
	
	bool _showButtons = true;
	
	public bool showButtons
	{
		get { return _showButtons; }
		set { _showButtons = value; }
	}
	
	void Start()
	{
		translator = Languages.GetTranslator("loading");
		
		GameObject HUDGO = GameObject.FindWithTag("HUD");
		if (HUDGO)
		{
			hud = HUDGO.GetComponent<HUD>();
			hudGUI = HUDGO.GetComponent<HUDGUI>();
		}
	}
	
	void RenderControls()
	{		
		Master2D.Image("CONTROLS_BG");
		Master2D.Image("CONTROLS_CURSORS");				
		GUI.Label(Master2D.Rectangle("CONTROLS_MOVE_TEXT"), translator.Translate("MovementKeys"), controlExplanation);
		
		Master2D.TextWithDropShadow("CONTROLS_JUMP_BUTTON", translator.Translate("JumpKey"), wideControl, Color.black, Vector2.one);
		GUI.Label(Master2D.Rectangle("CONTROLS_JUMP_TEXT"), translator.Translate("Jump"), controlExplanation);
		
		Master2D.TextWithDropShadow("CONTROLS_USE_BUTTON", translator.Translate("UseKey"), smallControl, Color.black, Vector2.one);
		GUI.Label(Master2D.Rectangle("CONTROLS_USE_TEXT"), translator.Translate("Use"), controlExplanation);
		
		Master2D.TextWithDropShadow("CONTROLS_PAUSE_BUTTON", translator.Translate("PauseKey"), smallControl, Color.black, Vector2.one);
		GUI.Label(Master2D.Rectangle("CONTROLS_PAUSE_TEXT"), translator.Translate("Pause"), controlExplanation);
	}	
	
	// method for showing or hiding the control screen
	public void ShowControls(bool show)
	{
		// Showing the screen this way hides its buttons, and hiding it turns them back on.
		enabled = show;
		showButtons = !show;
	}
	
	// method for toggling the control screen
	public void Toggle()
	{
		// OnGUI runs only while the component is enabled, so enabled doubles as the visibility
		// flag.
		enabled = !enabled;
		
		if (!enabled)
		{
			// Clears the HUD popup query when the screen closes.
			hud.SetPopupQuery(false);
		}
		
		HUD.SetPause(enabled);		
	}
		
	void OnGUI()
	{
		// Depth 1 draws above DrawBackground, which uses depth 2.
		GUI.depth = 1;
		RenderControls();
		
		if (!(hudGUI && hud))
			return;
		
		//dont show the buttons if the pop up is shown
		if (hudGUI.showPopup)
			return;
		
		//render a 'back to game' button
		if (showButtons && Master2D.HasElement2D("BACK_TO_GAME") && ButtonManager.Button("BACK_TO_GAME", new GUIContent(translator.Translate("BackToGame"))))
		{
			Toggle();
		}
		//render a 'exit game' button
		if (showButtons && Master2D.HasElement2D("HUD_EXIT_GAME") && ButtonManager.Button("HUD_EXIT_GAME", new GUIContent(translator.Translate("QuitRace"))))
		{
			hud.ShowQuit();
		}
	}
	
	IEnumerator FadeOutAndLoad(string levelName)
	{
		// Waits for the half-second fade before loading the level.
		yield return Fader.FadeOut(0.5f);
		Utils.LoadScene(levelName);
	}
}
