/*
 * Runs the player's race HUD: it fades the whole overlay in and out, shows race time, rank, lap,
 * the held item, a missile warning and a wrong-way flag, and handles the sound, help, exit and
 * fullscreen buttons. Start gathers references, waits for additive scenes to load, and then starts
 * coroutines that watch the inventory, wait for the race to begin and fade in the AV buttons.
 * HUDalpha is the shared fade value; per-element alphas in Update are multiplied by it. The static
 * show and keepButtons properties look up the object tagged "HUD" and act on its HUD component, so
 * that object must exist when they change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HUD : MonoBehaviour
{
	public Texture2D icon;
	public HUDIcon ranking;
	public HUDIcon laps;
	public HUDIcon bgIcon;
	public HUDIcon itemIcon;
	public HUDIcon warningIndicator;
	public HUDIcon audioIndicator;
	public HUDIcon fullScreenIndicator;
	public HUDIcon portraitIcon;
	public bool invertWrongwayDetection = false;

	public float pickupFadeTime = 0.5f;
	public float wrongWayTime = 2f;
	public float HUDFadeTime = 1f;
	public string rocketWarningSound = "rocketwarning";

	private HUDGUI hudGUI;

	public Texture2D[] audioTextures;
	public Texture2D[] fullScreenTextures;
	public HUDIcon[] minuteDigits;
	public HUDIcon[] secondDigits;
	public HUDIcon[] milliSecondsDigits;
	public HUDIcon[] buttons;

	private List<HUDIcon> allIcons;
	public List<HUDIcon> AVIcons;

	private MinimapDisplay minimap;
	private RacePhase race;
	private Inventory inv;
	private RacePosition position;

	private int curPos = 1;
	private Vector2 ipos;
	private float distanceToMissile = Mathf.Infinity;
	private bool showIcon = false;

	private bool setting = false;
	private bool wrongWay = false;
	private bool warningPlaying = false;

	private float pickupAlpha = 0f;

	public Material glowMaterial;

	private CameraControl cameraControl;
	private Controls controls;
	private ManagedClip warningClip;

	private float _HUDalpha = 0f;
	/// <summary>
	/// Writing this pushes the value to every icon in allIcons and to the minimap; Start assigns
	/// minimap before its first write here.
	/// </summary>
	private float HUDalpha {
		get {
			return _HUDalpha;
		}
		set {
			_HUDalpha = value;
			if (allIcons != null && allIcons.Count > 0)
			{
				foreach (HUDIcon icon in allIcons)
				{
					// bgIcon is skipped because Update sets its alpha from pickupAlpha * HUDalpha;
					// while keepButtons is true the buttons keep the alpha that property gave
					// them.
					if (bgIcon != icon && !(HUD.keepButtons && System.Array.IndexOf(buttons, icon) >= 0))
					{
						icon.alpha = _HUDalpha;
					}
				}
			}

			minimap.alpha = _HUDalpha;
		}
	}
	private static bool _keepButtons;
	public static bool keepButtons {
		get {
			return _keepButtons;
		}
		set {
			// Acts only on a change, setting every button straight to 1 or 0 with no fade.
			if (_keepButtons != value)
			{
				_keepButtons = value;
				HUDIcon[] buttons = GameObject.FindWithTag("HUD").GetComponent<HUD>().buttons;
				foreach (HUDIcon icon in buttons)
				{
					icon.alpha = value ? 1f : 0f;
				}
			}
		}
	}
	
	private static bool _show = false;
	public static bool show
	{
		get {
			return _show;
		}
		set {
			// Only a change starts a fade, and SetVisible stops any running FadeTo first, so the
			// newest target wins.
			if (_show != value)
			{
				_show = value;
				GameObject.FindWithTag("HUD").GetComponent<HUD>().SetVisible(_show);
			}
		}
	}

	IEnumerator Start()
	{
		hudGUI = GetComponent<HUDGUI>();
		minimap = GetComponentInChildren<MinimapDisplay>();
		cameraControl = Camera.main.GetComponent<CameraControl>();
		race = GameObject.FindWithTag("Race").GetComponent<RacePhase>();
		warningClip = ManagedAudio.GetClip(rocketWarningSound);

		GameSettings.Load();

		// Update reads position and inv, which are only set after the scene wait below, so it
		// stays disabled until then.
		enabled = false;
		// Static fields outlive a scene, so these writes reset values left by an earlier HUD; when
		// a value is already false they do nothing.
		show = false;
		keepButtons = false;
		allIcons = new List<HUDIcon>(GetComponentsInChildren<HUDIcon>());
		foreach (HUDIcon hic in AVIcons)
		{
			allIcons.Remove(hic);
		}
		// Re-applies the current alpha, which starts at 0, so the collected icons begin hidden.
		HUDalpha = _HUDalpha; 

		controls = GameObject.FindWithTag("Controls").GetComponent<Controls>();
      
		yield return AdditiveSceneLoader.WaitForLoading();

		// The list is rebuilt after the additive scenes load, so icons they add also follow
		// HUDalpha; the AV icons stay out of it again.
		allIcons = new List<HUDIcon>(GetComponentsInChildren<HUDIcon>());
		allIcons.RemoveAll(AVIcons.Contains);
		HUDalpha = _HUDalpha; 
		// Update first runs on a later frame, so the player lookups below finish before it reads
		// them.
		enabled = true;

		GameObject player = GameObject.FindWithTag("Player");
		portraitIcon.texture = player.GetComponentInChildren<CarInterface>().HUDMug;
		inv = player.GetComponentInChildren<Inventory>();
		position = player.GetComponentInChildren<RacePosition>();

		StartCoroutine("CheckInventory");
		StartCoroutine("WaitForRaceStart");
		StartCoroutine("FadeAVButtons");
	}

	/// <summary>
	/// Fades the AV icons from 0 to 1 over one second, then forces 1 because the last lerped frame
	/// can stop short of it.
	/// </summary>
	IEnumerator FadeAVButtons()
	{
		Timer timer = new Timer(1f);
		float cur = 0f;
		float src = 0f;
		float trg = 1f;
		while(timer)
		{
			cur = Mathf.Lerp(src, trg, timer.progress);
			foreach (HUDIcon hic in AVIcons)
			{
				hic.alpha = cur;
			}
			yield return null;
		}
		foreach (HUDIcon hic in AVIcons)
        {
            hic.alpha = 1f;
        }
	}

	IEnumerator WaitForRaceStart()
	{
		while(!RacePhase.inProgress)
		{
			yield return null;
		}

		// The first check comes wrongWayTime seconds after the race starts, then repeats at that
		// interval.
		InvokeRepeating("CheckWrongWay", wrongWayTime, wrongWayTime);
	}

	void SetVisible(bool up)
	{
		StopCoroutine("FadeTo");
		StartCoroutine("FadeTo", up ? 1f : 0f);
	}

	public static void LapPopup(string s, float seconds)
	{
		GameObject.FindWithTag("HUD").GetComponent<HUDGUI>().DoPopup(s, seconds);
	}

	/// <summary>
	/// Example: 75.37 gives TimeSpan minutes 1 and seconds 15, and a tenths digit of floor(0.37 *
	/// 10) = 3, so "01:15.3". Hours are dropped, because Minutes stays within 0 to 59.
	/// </summary>
	public static string FormatTime(float t)
	{
		System.TimeSpan timeOnly =
			new System.TimeSpan(0, 0, (int)t);

		return timeOnly.Minutes.ToString("00") + ":" + timeOnly.Seconds.ToString("00") + "."
			+ Mathf.FloorToInt((t % 1) * 10f).ToString("0");
	}

	IEnumerator FadeTo(float to)
	{
		float from = HUDalpha;
		// The duration scales with the distance left: going from 0.4 to 1 with HUDFadeTime 1 takes
		// 0.6 seconds.
		Timer t = new Timer(HUDFadeTime * Mathf.Abs(to - HUDalpha), true);
		while(t)
		{
			HUDalpha = Mathf.Lerp(from, to, t.progress);
			yield return null;
		}
		HUDalpha = to;
	}

	/// <summary>
	/// Returns the base-10 digit at position digit, counted from the ones place. For example, 347
	/// with digit 1 gives 347 % 100 = 47, and 47 / 10 = 4.
	/// </summary>
	int GetDigit(int number, int digit)
	{
		int temp = number % (int)Mathf.Pow(10,digit + 1);
		return temp / (int)Mathf.Pow(10, digit);
	}
	void WriteDigits(HUDIcon[] location, int number)
	{
		for(int i = 0; i < location.Length; i++)
		{
			// The last icon gets the ones digit; digits beyond the array length are dropped.
			int index = location.Length - 1 - i;
			location[index].SetFrame(GetDigit(number, i));
		}
	}

	void ToggleFullscreen()
	{
		if (Screen.fullScreen)
			Screen.fullScreen = false;
		else
		{
			Resolution res = Screen.resolutions[Screen.resolutions.Length - 1];
			Screen.SetResolution(res.width, res.height, true);
		}
	}
	/// <summary>
	/// Holds the id of the button under the cursor, so the hover sound plays once per entry;
	/// DrawAVButtons clears it when the cursor leaves.
	/// </summary>
	private string lastBut = string.Empty;
	void CheckButtonOver(string id)
	{
		if (lastBut != id)
		{
			ManagedAudio.GetClip("btn_back").PlayOnce();
			lastBut = id;
		}
	}
	/// <summary>
	/// Returns false when the intro phase blocks pausing, so the help-click sound plays only when
	/// the toggle happened.
	/// </summary>
	bool TryToggle()
	{
    	if (GameObject.FindGameObjectWithTag("Intro").GetComponent<CameraIntroPhase>().blockPause)
		{
			return false;
		}
		controls.Toggle();
		return true;
	}

	/// <summary>
	/// Pausing fades the HUD out while keepButtons holds the buttons at full alpha; unpausing
	/// reverses both.
	/// </summary>
	public static void SetPause(bool enabled)
	{
		Pause.paused = enabled;
        HUD.show = !enabled;
		HUD.keepButtons = enabled;
	}

	public void ShowQuit()
	{
		SetPopupQuery(!hudGUI.showPopup);
	}

	public void SetPopupQuery(bool to)
	{
		hudGUI.showPopup = to;
		SetPause(to);
	}

	void Update()
	{
		if (HUD.show)
		{
			CheckForMissiles();
		}
		DrawAVButtons();

		int mode = (int)GameSettings.audioMode;
		// A mode with no matching texture leaves the indicator unchanged.
		if (mode < audioTextures.Length)
			audioIndicator.texture = audioTextures[mode];

		fullScreenIndicator.texture = fullScreenTextures[Screen.fullScreen ? 0 : 1];

		// Rank changes are debounced. If the rank goes from 3 to 2 and back to 3 within 0.2
		// seconds, SetPosition sees the mismatch and curPos stays 3. The setting flag stops a
		// second coroutine from stacking.
		if (!setting && curPos != position.currentRank)
		{
			StartCoroutine("SetPosition", position.currentRank);
		}
		// Lap frames are zero-based and clamped at 0 before the first lap counts.
		laps.SetFrame(Mathf.Max(0, position.currentLap - 1));

		if (RacePhase.inProgress)
		{
			System.TimeSpan timeOnly =
				new System.TimeSpan(0, 0, (int)race.timer.time);
			// With two millisecond icons, 83.456 seconds gives (0.456 * 100) = 45, with 23 seconds
			// and 1 minute.
			int ms = (int)((race.timer.time%1)*Mathf.Pow(10,milliSecondsDigits.Length));


			WriteDigits(milliSecondsDigits,ms);
			WriteDigits(secondDigits,timeOnly.Seconds);
			WriteDigits(minuteDigits,timeOnly.Minutes);
		}

		bgIcon.alpha = pickupAlpha * HUDalpha;
		itemIcon.alpha = pickupAlpha * HUDalpha;
		itemIcon.texture = inv.currentItem == null ? null : inv.currentItem.icon;
		if (inv.toggleEnded)
		{
			StartCoroutine("GlowItem");
		}

		// warning icon
		warningIndicator.texture = showIcon ? icon : null;
		warningIndicator.alpha = (showIcon ? 1f : 0f) * HUDalpha;
		// Centres the icon horizontally on ipos.x, with its bottom edge at ipos.y.
		warningIndicator.rect = new Rect(ipos.x - 0.5f * icon.width, ipos.y - icon.height, icon.width, icon.height);
	}

	void DrawAVButtons()
	{
		// The mouse y is flipped so it counts from the top, for testing against the Master2D
		// rectangles.
		Vector2 pos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);

		if (Master2D.Rectangle("SOUND_ICON").Contains(pos))
		{
			CheckButtonOver("SOUND_ICON");
			if (Input.GetMouseButtonUp(0))
			{
				GameSettings.ToggleAudio();
				ManagedAudio.GetClip("btn_next").PlayOnce();
			}
		}

		if (Input.GetButtonDown("Pause"))
		{
			TryToggle();
        }

		if (Master2D.Rectangle("HELP_ICON").Contains(pos))
		{
			CheckButtonOver("HELP_ICON");
			
			if (Input.GetMouseButtonUp(0) && TryToggle())
			{
				ManagedAudio.GetClip("btn_next").PlayOnce();
			}
		}

		if (Master2D.Rectangle("EXIT_ICON").Contains(pos))
		{
			CheckButtonOver("EXIT_ICON");
			
			if (Input.GetMouseButtonUp(0))
			{
				SetPopupQuery(!hudGUI.showPopup);
			}
		}

		if (Master2D.Rectangle("FULLSCREEN_ICON").Contains(pos))
		{
			CheckButtonOver("FULLSCREEN_ICON");
			
			if (Input.GetMouseButtonUp(0))
			{
				ManagedAudio.GetClip("btn_next").PlayOnce();
				ToggleFullscreen();
			}
		}

		if (lastBut != string.Empty)
		{
			Rect rect = Master2D.Rectangle(lastBut);
			if (!rect.Contains(pos))
			{
				lastBut = string.Empty;
			}
		}
	}

	IEnumerator GlowItem()
	{
		Renderer iconRenderer = itemIcon.renderer;

		// Pushes a glow material that shares the icon's texture. The icon scales 1 to 1.5 and
		// glows clear to white over 0.2 seconds, reverses over another 0.2, and the material is
		// then popped.
		Material glow = Utils.PushMaterial(iconRenderer, glowMaterial);

		glow.mainTexture = iconRenderer.sharedMaterial.mainTexture;
		itemIcon.UpdatePosition();

		Timer timer = new Timer(0.2f);
		float scaleUp = 1.5f;
		Color myCol = new Color();
		Color source = Color.clear;
		Color dest = Color.white;

		while (timer)
		{
			myCol = Color.Lerp(source, dest, timer.progress);
			itemIcon.scale = Mathf.Lerp(1f, scaleUp, timer.progress);
			Utils.SetColor(glow, myCol);
			yield return null;
		}

		timer = new Timer(0.2f);
		while (timer)
		{
			myCol = Color.Lerp(dest, source, timer.progress);
			itemIcon.scale = Mathf.Lerp(scaleUp, 1f, timer.progress);
			Utils.SetColor(glow, myCol);
			yield return null;
		}

		Utils.PopMaterial(iconRenderer);
	}
	void CheckForMissiles()
	{
		GameObject[] missiles = GameObject.FindGameObjectsWithTag("Missile");

		// Warning state is reset each frame and is only set while the camera follows a player.
		ipos = Vector2.one * 0.5f;
		showIcon = false;

		distanceToMissile = Mathf.Infinity;

		if (cameraControl.currentScript is CameraFollowPlayer)
		{
			TargetedCameraScript currentTarget = (TargetedCameraScript)cameraControl.currentScript;
			GameObject curP = currentTarget.target.gameObject;
			foreach (GameObject mis in missiles)
			{
				if (mis.GetComponent<Missile>().owner != curP)
				{
					Plane p = new Plane(inv.transform.forward, inv.transform.position);
					Plane q = new Plane(inv.transform.right, inv.transform.position);
					// Qualifying missiles are owned by another car, within 100 units and not on
					// the forward side of the inventory's plane. If several qualify, the last one
					// found sets the icon position and distance.
					if (Vector3.Distance(inv.transform.position, mis.transform.position) < 100 && !p.GetSide(mis.transform.position))
					{
						distanceToMissile = Vector3.Distance(curP.transform.position, mis.transform.position);
						// The sideways offset is divided by 10, clamped to [-1, 1] and mapped to
						// [0, 1]. A missile 5 units to the right gives 0.5, which becomes 0.75 of
						// the screen width.
						ipos.x = q.GetDistanceToPoint(mis.transform.position) / 10f;
						ipos.x = Mathf.Clamp(ipos.x, -1f, 1f);
						ipos.y = 1f;
						ipos = (ipos + Vector2.one) / 2f;
						showIcon = true;
					}
				}
			}
			ipos = new Vector2(ipos.x*Screen.width,ipos.y*Screen.height);
		}

		if (distanceToMissile != Mathf.Infinity)
		{
			PlayMissileWarning();
		}
		else
		{
			StopMissileWarning();
		}
	}

	void PlayMissileWarning()
	{
		if (!warningPlaying)
		{
			StartCoroutine("PlayMissileWarningImpl");
		}
	}
	
	void StopMissileWarning()
	{
		StopCoroutine("PlayMissileWarningImpl");
		warningPlaying = false;
	}

	IEnumerator PlayMissileWarningImpl()
	{
		warningPlaying = true;

		warningClip.PlayOnce();

		// The beep interval runs from 0.2 to 1 second as the distance is clamped to 20 to 100. At
		// 50 units it is 0.5 seconds. While it waits, warningPlaying blocks a restart; after that,
		// the next frame beeps again, so the beeps speed up as the missile nears.
		float interval = Mathf.Clamp(distanceToMissile, 20, 100) / 100f;

		yield return new WaitForSeconds(interval);

		warningPlaying = false;
	}

	void CheckWrongWay()
	{
		Vector3 road = position.roadDirection;
		Vector3 heading = position.rigidbody.velocity;
		if (!Utils.ApproximatelyEqual(heading, Vector3.zero))
		{
			heading = heading.normalized;
		}

		// A dot product below -0.1 means heading against the road. Zero velocity gives a dot of 0,
		// which never counts as wrong way.
		bool drivingTheWrongWay = Vector3.Dot(heading, road) < -0.1f;
		if (invertWrongwayDetection) drivingTheWrongWay = !drivingTheWrongWay;
		// The flag shows only when two checks in a row agree, so it appears about two intervals
		// after the car turns around.
		hudGUI.showWrongWay = drivingTheWrongWay && wrongWay;
		wrongWay = drivingTheWrongWay;
	}

	IEnumerator SetPosition(int rank)
	{
		setting = true;
		yield return new WaitForSeconds(0.2f);
		if (position.currentRank == rank)
		{
			ranking.SetFrame(position.currentRank - 1);
			curPos = position.currentRank;
		}
		setting = false;
	}

	IEnumerator CheckInventory()
	{
		while (true)
		{
			Item hold = inv.currentItem;
			// Waits until the held item reference changes, then fades the item display toward 1 if
			// an item is held, or 0 if none is.
			while (hold == inv.currentItem)
				yield return null;
			StopCoroutine("PickupFader");
			StartCoroutine("PickupFader", inv.currentItem == null ? 0f : 1f);
		}
	}

	IEnumerator PickupFader(float to)
	{
		// The duration is proportional to the remaining change, so it is zero when the alpha is
		// already at the target.
		Timer t = new Timer(pickupFadeTime * Mathf.Abs(to - pickupAlpha));
		float start = pickupAlpha;

		while (t)
		{
			pickupAlpha = Mathf.Lerp(start, to, t.progress);
			yield return null;
		}
		pickupAlpha = to;
	}
}
