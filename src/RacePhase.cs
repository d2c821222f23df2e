using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs the race: waits for the scenes and the camera intro, counts down, then times the racers'
/// laps, and finishes the race when the player completes the last lap.
/// </summary>
public class RacePhase : MonoBehaviour
{
	public static bool inProgress;
	public static bool finished;
	
	public int laps = 3;
	public float countdownStep = 1.0f;
	public string countdownSound = "countdown";
	public GUIStyle countdownStyle;
	
	//tournament points by finishing place; places past the end score nothing
	public int[] points = new int[] { 10, 6, 3, 1 };
	
	//race time, running from the start
	public Timer timer;
	public List<RaceData> results = new List<RaceData>();
	
	int countdown = 0;
	HUDGUI hudGUI;
	Translator translator;
	RaceDataSorter sorter = new RaceDataSorter();
	
	void Awake()
	{
		inProgress = false;
		finished = false;
	}
	
	// Leaving the race's scene ends the race for the scenes after it (the podium's karts stand still).
	void OnDestroy()
	{
		inProgress = false;
	}
	
	IEnumerator Start()
	{
		hudGUI = GameObject.FindWithTag("HUD").GetComponent<HUDGUI>();
		CameraIntroPhase intro = GameObject.FindWithTag("Intro").GetComponent<CameraIntroPhase>();
		translator = Languages.GetTranslator("results");
		
		// The cars come with the additive scenes.
		yield return AdditiveSceneLoader.WaitForLoading();
		
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("Player"))
		{
			AddRacer(go);
		}
		
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("Racer"))
		{
			AddRacer(go);
		}
		
		while (!intro.done)
		{
			yield return null;
		}
		
		ManagedClip countdownClip = ManagedAudio.GetClip(countdownSound);
		
		for (countdown = 3; countdown > 0; countdown--)
		{
			countdownClip.PlayOnce();
			yield return new WaitForSeconds(countdownStep);
		}
		
		timer = new Timer(Mathf.Infinity);
		inProgress = true;
		HUD.show = true;
	}
	
	void AddRacer(GameObject go)
	{
		CarInterface ci = go.GetComponent<CarInterface>();
		results.Add(new RaceData(go, ci.screenName, ci.resultIcon));
	}
	
	/// <summary>
	/// Called by a racer's RacePosition at each completed lap. Racers are recorded until they have
	/// finished, also after the player has.
	/// </summary>
	public void LapCompleted(RacePosition racer)
	{
		RaceData data = null;
		
		foreach (RaceData rd in results)
		{
			if (rd.vehicle == racer.gameObject)
			{
				data = rd;
			}
		}
		
		if (data == null || data.finished)
		{
			return;
		}
		
		// lastPass is -1 before the first lap, which started at race time 0.
		float lapTime = timer.time - Mathf.Max(0.0f, data.lastPass);
		data.lapTimes.Add(lapTime);
		data.lastPass = timer.time;
		data.finished = data.lapTimes.Count >= laps;
		results.Sort(sorter);
		
		if (racer.tag != "Player" || finished)
		{
			return;
		}
		
		if (data.finished)
		{
			Finish();
		}
		else
		{
			HUD.LapPopup(translator.Translate(data.lapTimes.Count == laps - 1 ? "FINAL_LAP" : "LAP"), lapTime);
		}
	}
	
	void Finish()
	{
		finished = true;
		
		Scores scores = (Scores)FindObjectOfType(typeof(Scores));
		scores.SendMessage("DoUnlocking", results);
		
		if (LevelLoadingScreen.tournamentMode)
		{
			for (int i = 0; i < results.Count; i++)
			{
				RaceData rd = results[i];
				Levels.standings.Score(rd.id, i < points.Length ? points[i] : 0, rd.icon, rd.name, rd.vehicle.tag == "Player");
			}
		}
		
		hudGUI.showResults = true;
	}
	
	void OnGUI()
	{
		if (countdown > 0)
		{
			GUI.Label(Master2D.Rectangle("COUNTDOWN"), countdown.ToString(), countdownStyle);
		}
	}
}
