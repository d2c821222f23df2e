/*
 * Runs the tournament results scene. Start collects start locations, waits for translations and
 * additive loading, and freezes every racer and player. It fills random standings if none exist,
 * links each car to the icon for its rank, and plays win or lose animations. It then snaps the
 * cars onto start points, drops them one at a time from the last icon to the first, and shows
 * cups. OnGUI draws the menu button and rank images over each icon's attach point; the button
 * fades out and loads track selection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
	
public class TournamentResultScreen : MonoBehaviour
{
	[System.Serializable]
	public class RankNumber
	{
		public string element2D;
		public HUDIcon cup;
		public HUDIcon flash;
		[HideInInspector]
		public CarInterface car;
		public Transform attachpoint;

		public Rect rect {
			get {
				Rect r = Master2D.Rectangle(element2D);
				Vector2 pos = Camera.main.WorldToScreenPoint(attachpoint.position);
				r.x = pos.x - r.width / 2;
				// Screen points start at the bottom and GUI rects at the top, so y is flipped.
				// With screen height 720, a point at y 500 and a rect height of 40, r.y is 200.
				r.y = Screen.height - (pos.y + r.height / 2);
				return r;
			}
		}
	}

	public GameObject confetti;
	public FlyInAnimation buttonFlyIn;
	public RankNumber[] rankIcons;

	Translator translator;

	bool HasClip (Animation a, string name)
	{
		foreach (AnimationState state in a) {
			if (state.name == name) {
				return true;
			}
		}
		return false;
	}
	
	void SetToClosest (CarInterface v, Vector3[] points)
	{
		float minDist = float.PositiveInfinity;
		Vector3 pos = v.transform.position;
		Vector3 best = pos;
		
		foreach (Vector3 p in points) {
			float d = Vector3.Distance (p, pos);
			
			if (d < minDist) {
				minDist = d;
				best = p;
			}
		}
		
		// Only x and z move to the nearest start point; the car keeps its own height.
		v.transform.position = new Vector3 (best.x, pos.y, best.z);
	}
	
	IEnumerator Start ()
	{
		GameObject[] starts = GameObject.FindGameObjectsWithTag ("StartLocation");
		Vector3[] points = new Vector3[starts.Length];
		for (int i = 0; i < starts.Length; i ++) {
			points [i] = starts [i].transform.position;
		}

		translator = Languages.GetTranslator ("results");
		yield return Languages.WaitForTranslator ();
		yield return AdditiveSceneLoader.WaitForLoading ();
		
		List<CarInterface> ifs = new List<CarInterface> ();

		foreach (GameObject g in GameObject.FindGameObjectsWithTag("Racer")) {
			g.rigidbody.isKinematic = true;
			ifs.Add (g.GetComponent<CarInterface>());
		}
		
		foreach (GameObject g in GameObject.FindGameObjectsWithTag("Player")) {
			g.rigidbody.isKinematic = true;
			ifs.Add (g.GetComponent<CarInterface>());
		}

		// With no standings yet, each car gets a random score from 0 to 99, and only the first car
		// passes true as the last argument.
		if (Levels.standings.standings.Count == 0) {
			bool isFirst = true;
			
			foreach (CarInterface v in ifs) {
				Levels.standings.Score (
					v.vehicleID,
					Random.Range (0, 100),
					null,
					"player",
					isFirst
					);
			
				isFirst = false;
			}
		}
		
		foreach (CarInterface v in ifs) {
			int rank = Levels.standings.GetRank (v.vehicleID);
			
			// Cars whose rank has no icon slot are not linked to any icon.
			if (rank >= 0 && rank < rankIcons.Length) {
				rankIcons[rank].car = v;
			}
		}

		foreach (CarInterface v in ifs) {
			v.transform.localScale *= v.mainMenuScaling;
			v.GetComponentInChildren<Projector>().orthoGraphicSize *= v.mainMenuScaling;

			int rank = Levels.standings.GetRank (v.vehicleID);
			
			foreach (Animation anim in v.GetComponentsInChildren<Animation>()) {
				if (rank == 0) {
					if (HasClip (anim, "win")) {
						anim.CrossFade ("win", 0.1f);
					}
				} else {
					if (HasClip (anim, "lose")) {
						anim.CrossFade ("lose", 0.1f);
					}
				}
			}
		}
		
		
		yield return null;
		
		foreach (CarInterface v in ifs) {
			SetToClosest (v, points);
		}
		
		foreach (ParticleEmitter pem in confetti.GetComponentsInChildren<ParticleEmitter>()) {
			// Two simulate calls advance the confetti 9 seconds, so it is already spread out when
			// first seen.
			pem.Simulate (6.0f);
			pem.Simulate (3.0f);
		}
		
		// Releases the cars from the last icon to the first, 0.6 s apart; WaitAndFreezeCar freezes
		// each one again after it settles.
		for (int i = rankIcons.Length-1; i >= 0; i --) {
			rankIcons [i].car.rigidbody.isKinematic = false;
			rankIcons [i].car.rigidbody.WakeUp ();
			StartCoroutine ("WaitAndFreezeCar", rankIcons [i].car);
			yield return new WaitForSeconds (0.6f);
		}

		for (int i = 0; i < rankIcons.Length; i ++) {
			Levels.TournamentStandings.Standing s = Levels.standings.GetByRank (i);
			
			// A cup is shown for ranks held by a player and for ranks with no standing.
			if (s == null || s.player) {
				StartCoroutine (ShowCup(rankIcons [i].cup, rankIcons [i].flash));
			}
		}
	}
	
	IEnumerator WaitAndFreezeCar (CarInterface car)
	{
		// Waits until this car is released, then 0.2 s, then for the car to be grounded, then 2 s
		// before freezing it in place.
		while (car.rigidbody.isKinematic) {
			yield return null;
		}

		Engine engine = car.gameObject.GetComponent<Engine>();
		yield return new WaitForSeconds(0.2f);
		
		while (!engine.grounded) {
			yield return null;
		}
		
		yield return new WaitForSeconds(2.0f);
		car.rigidbody.isKinematic = true;
	}
	
	/// <summary>
	/// A downward parabola over x from 0 to 1 that starts at 0, peaks at top and ends at 1. With
	/// top 1.3, lo is about -1.14 and hi about 0.55, so the peak of 1.3 comes near x 0.67 and the
	/// cup overshoots before settling.
	/// </summary>
	float ScaleFormula (float x, float top)
	{
		x = Mathf.Clamp (x, 0, 1);
		float lo = -Mathf.Sqrt (top);
		float hi = Mathf.Sqrt (top - 1);

		x = lo + (hi - lo) * x;
		return top - x * x;
	}

	IEnumerator ShowCup (HUDIcon cup, HUDIcon flash)
	{
		yield return new WaitForSeconds(1.0f);

		cup.alpha = 1.0f;
		flash.alpha = 0.0f;

		Timer t = new Timer (0.5f);
		
		cup.scale = 0.01f;
		ManagedAudio.GetClip ("popup").PlayOnce ();
		while (t) {
			cup.scale = ScaleFormula (t.progress, 1.3f);
			flash.alpha = t.progress;
			yield return null;
		}
		cup.scale = 1.0f;
		
		
		float angle = Random.Range (-10f, 10f);
		while (true) {
			// The flash keeps spinning at a random rate of up to 10 degrees per second in either
			// direction until the scene ends.
			flash.angle += angle * Time.deltaTime;
			yield return null;
		}
	}

	void OnGUI ()
	{
		buttonFlyIn.BeginAnimate ();
		
		if (ButtonManager.Button ("PLAY", new GUIContent(translator.Translate("Menu")))) {
			StartCoroutine ("FadeOutAndGo");
		}
		
		for (int i = 0; i < rankIcons.Length; i ++) {
			GUI.DrawTexture (rankIcons [i].rect, Master2D.Content (rankIcons [i].element2D).image);
		}
		
		buttonFlyIn.EndAnimate ();
	}
	
	IEnumerator FadeOutAndGo ()
	{
		MenuMusic.FadeOut (0.4f);
		yield return Fader.FadeOut (0.5f);
		// Resets gravity to the game setting before the next scene loads.
		Physics.gravity = GameSettings.gravity;
		
		Utils.LoadScene ("_TrackSelectionScreen");
	}
}
