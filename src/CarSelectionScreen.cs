/*
 * Runs a car showroom where the player picks a vehicle. Start waits for scene loading and
 * translations, then gathers every Racer- and Player-tagged car, sorts them, and fills the cars,
 * locks and reflections lists in the same order, adding one menu button per car. A mirror camera
 * renders into a texture shown on a plane stretched to fill its view. Each frame, Update spins the
 * turntable and calls SetObject when the menu's selection changes. SetObject shows only the chosen
 * car, mirrors its reflection, saves the choice and builds the label that OnGUI draws beside the
 * stat bars.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CarSelectionScreen : MonoBehaviour
{
	/// <summary>
	/// Index into cars, locks and reflections, which Start fills in the same order, so one index
	/// addresses all three.
	/// </summary>
	private int selection = 0;	
	private CarSelection selectObject;
	
	private List<VehicleSetup> cars = new List<VehicleSetup>();
	private List<GameObject> reflections = new List<GameObject>();
		
	private Translator translator;
		
	private string selectionName;
	private string vehicleName;	
	
	public Camera carCamera;
	public Camera mirrorCamera;
	
	public Transform carParent;
	public Renderer renderPlane;
	
	public ElasticMenu eMenu;
	
	public Shader alphaSet;
	
	public Texture2D barBG;
	public Texture2D barFG;
	public Texture2D barOverlay;
	
	public GUIStyle statsStyle;
	public GUIStyle nameStyle;
	public GUIStyle vehicleNameStyle;
	
	public Texture2D lockedIcon;
	
	public Material lockedMat;
	public Material lockedMat2;
	
	/// <summary>
	/// Set in Awake; Apply and canPlay read through it, so they work only after Start has filled
	/// the lists.
	/// </summary>
	private static CarSelectionScreen instance = null;

	
	void Awake()
	{
		instance = this;		
		
		CarSelection.Clear();	
	}

	private List<bool> locks = new List<bool>();
	
	/// <summary>
	/// Depth-first: a transform's own component is added before its children's, and GetComponent
	/// contributes at most one match per transform.
	/// </summary>
	static void FindRecursive(System.Type type, Transform tra, System.Collections.ArrayList ret)
    {
        Component comp = tra.GetComponent(type);
        if (comp != null)
        {
            ret.Add(comp);
        }
        foreach (Transform child in tra)
        {
            FindRecursive(type, child, ret);
        }
    }

    public static Component[] FindComponentsInPrefab(GameObject prefab, Type t)
    {
        System.Collections.ArrayList list = new System.Collections.ArrayList();
        FindRecursive(t, prefab.transform, list);
        // ToArray(t) builds an array whose element type is t, so the cast to Component[] succeeds
        // when t derives from Component.
        return list.ToArray(t) as Component[];
    }
	
	public static GameObject InstantiateShowRoomModelFrom(GameObject prefab, int layer, Shader s)
	{
	    // find all meshrenderers that are children of the prefab
		Component[] renderers = FindComponentsInPrefab(prefab, typeof(MeshRenderer));	
		
		// create an object to store them in
        GameObject go = new GameObject(prefab.name + " <showroom model>");
        // Children are placed in world space while the root sits at the prefab's pose; resetting
        // the root to the origin afterwards carries them along, keeping their layout relative to
        // the prefab.
        go.transform.position = prefab.transform.position;
        go.transform.rotation = prefab.transform.rotation;
        go.transform.localScale = Vector3.one;		
		
        GameObject go2;
        MeshRenderer mr2;
        MeshFilter mf2;

        // instantiate all renderers, copy materials and mesh
        foreach (MeshRenderer r in renderers)
        {
            go2 = new GameObject(r.name + " <showroom model>");
            go2.layer = layer;
            go2.transform.parent = go.transform;
            go2.transform.position = r.transform.position;
            go2.transform.rotation = r.transform.rotation;
            // The root has unit scale, so the source's world scale becomes the child's local
            // scale.
            go2.transform.localScale = r.transform.lossyScale;
			
            mr2 = (MeshRenderer)go2.AddComponent(typeof(MeshRenderer));
            mf2 = (MeshFilter)go2.AddComponent(typeof(MeshFilter));
			
			List<Material> mats = new List<Material>(r.sharedMaterials);
			// Appends one extra material built from shader s after the source's own materials.
			mats.Add(new Material(s));
			mr2.materials = mats.ToArray();
			
            MeshFilter mf = (MeshFilter)r.GetComponent(typeof(MeshFilter));
            mf2.mesh = mf.sharedMesh;
        }
        
        go.transform.position = Vector3.zero;
        go.transform.rotation = Quaternion.identity;
        return go;
	}

	/// <summary>
	/// Half-height is distance × tan(fov/2). For example, distance 10 and fov 60 give 10 × 0.577 =
	/// 5.77; with aspect 1.6 the width is 9.24, so the scale is (18.48, 1, 11.55).
	/// </summary>
	static public void StretchPlaneToCamera(Transform plane, Camera cam)
	{
		float distance = Vector3.Distance(cam.transform.position, plane.position);
		
		float height = distance * Mathf.Tan(Mathf.Deg2Rad * cam.fieldOfView * 0.5f);
		float width = height * cam.aspect;
		
		plane.localScale = new Vector3(width * 2.0f, 1, height * 2.0f);			
	}
	/// <summary>
	/// Passes the selected car's vehicleID to the CarSelection found in Start, so Start must have
	/// completed first.
	/// </summary>
	static public void Apply()
	{
		instance.selectObject.SetObject(instance.cars[instance.selection].GetComponent<CarInterface>().vehicleID);
	}
	
	void OnResolutionChanged()
	{
		StretchPlaneToCamera(renderPlane.transform, mirrorCamera);
	}
	
	/// <summary>
	/// Every renderer, including those in children, gets the two locked materials in place of all
	/// its own.
	/// </summary>
	void ReplaceMats(GameObject go)
	{
		Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in renderers)
		{
			r.materials = new Material[] { lockedMat, lockedMat2 };
		}
	}
	
	/// <summary>
	/// Indexes locks by the current selection, so it is valid only once Start has filled locks.
	/// </summary>
	public static bool canPlay
	{
		get { return !instance.locks[instance.selection]; }
	}
	
	IEnumerator Start()
	{
		// Disabling the component stops Update and OnGUI until the lists are filled; it is
		// re-enabled at the end of Start.
		renderPlane.enabled = false;
				
		useGUILayout = false;
		enabled = false;
		
		basicColor = renderPlane.material.color;
		reducedColor = basicColor;
		// Half-alpha copy that Update applies to the plane while a locked car is shown.
		reducedColor.a *= 0.5f;
		
		eMenu.Clear();
		translator = Languages.GetTranslator("mainmenu");
		
		StretchPlaneToCamera(renderPlane.transform, mirrorCamera);
		Master2D.SubscribeToResolutionUpdates(this);		
		
		// Loading must finish before the tagged cars and the loader's scenes can be found.
		yield return AdditiveSceneLoader.WaitForLoading();		
		yield return Languages.WaitForTranslator();
		
		renderPlane.enabled = true;
		
		// Sized to carCamera's pixel rectangle with a 16-bit depth buffer; mirrorCamera renders
		// into it and the plane displays it.
		RenderTexture rt = new RenderTexture((int)carCamera.pixelRect.width, (int)carCamera.pixelRect.height, 16);

		rt.filterMode = FilterMode.Bilinear;
		renderPlane.material.mainTexture = rt;
		mirrorCamera.targetTexture = rt;
		rt.isPowerOfTwo = false;
		
		headerFlyIn.Play();
		statsFlyIn.Play();
				
		AdditiveSceneLoader loader = GameObject.FindWithTag("Loader").GetComponent<AdditiveSceneLoader>();
		selectObject = loader.loadedScenes[0].GetComponent<CarSelection>();
		
		List<Collider> cols = new List<Collider>();
		
		List<CarInterface> ifs = new List<CarInterface>();
		
		cars = new List<VehicleSetup>();
		
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("Racer"))
		{
			ifs.Add(go.GetComponent<CarInterface>());
		}
		
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("Player"))
		{
			ifs.Add(go.GetComponent<CarInterface>());
		}
		
		// Sorting fixes the order, so button i, locks[i] and the saved index all refer to the same
		// car.
		ifs.Sort(new CarInterfaceComparer());
		
		foreach (CarInterface v in ifs)
		{
			// Kinematic, so physics does not move the showroom cars.
			v.GetComponent<Rigidbody>().isKinematic = true;
			cars.Add(v.GetComponent<VehicleSetup>());			
			cols.Add(v.GetComponent<Collider>());
			
			bool locked  = !Scores.AreLevelsFinished(v.levelsFinishedToUnlock);
			locks.Add(locked);
									
			eMenu.AddButton(locked ? lockedIcon : v.mainMenuIcon);				
			
			// Scaled before the copy is made, so the reflection picks up the same size through
			// lossyScale.
			v.transform.localScale *= v.mainMenuScaling;
			
			GameObject go2 = InstantiateShowRoomModelFrom(v.gameObject, LayerMask.NameToLayer("Mirror"), alphaSet);						
				
			if (locked)
			{
				// Both the reflection and the real car get the locked look; this replaces the
				// extra material added to the copy.
				ReplaceMats(go2);
				ReplaceMats(v.gameObject);
			}
						
			// Parented to the car, so deactivating the car in SetObject hides its reflection too.
			go2.transform.parent = v.transform;
			reflections.Add(go2);
			
		}
		
		// Each pair is visited once, so no two cars collide; 4 cars give 6 calls.
		for (int i = 0; i < cols.Count; i++)
		{
			for (int j = i + 1; j < cols.Count; j++)
			{
				Physics.IgnoreCollision(cols[i], cols[j]);
			}
		}
		
		// Restores the index that SetObject saves under the same key.
		selection = EncryptedPrefs.GetInt("_csl", 0);
		
		SetObject(selection);
				
		enabled = true;
		// Setting the menu after SetObject keeps Update from seeing a mismatch and reapplying the
		// selection.
		eMenu.selection = selection;
	}
        	
	public FlyInAnimation headerFlyIn;
	public FlyInAnimation statsFlyIn;
	
	void SetObject(int sel)
	{
		selection = sel;				
		
		// Saved on every call, including the first call from Start.
		EncryptedPrefs.Set("_csl", selection.ToString());
		
        for (int i = 0; i < cars.Count; i++)
        {
			
            if (i != selection)
                cars[i].gameObject.SetActiveRecursively(false);
        }

        if (selection >= 0 && selection < cars.Count)
        {
            cars[selection].gameObject.SetActiveRecursively(true);
            cars[selection].transform.parent = carParent;
            cars[selection].transform.localPosition = Vector3.zero;
            cars[selection].transform.localRotation = Quaternion.identity;
			Transform plane = Utils.FindTagged(cars[selection].gameObject, "Plane").transform;
			// Places the reflection as the car's mirror image across the plane through the tagged
			// object's position, with its up vector as the normal.
			Utils.MirrorTransform(new Plane(plane.up, plane.position), cars[selection].transform, reflections[selection].transform);
						
			
			CarInterface car = cars[selection].GetComponent<CarInterface>();
			if (Scores.AreLevelsFinished(car.levelsFinishedToUnlock))
			{
				selectionName = car.screenName + "\n" + car.vehicleScreenName;
			}
			else
			{
				List<string> unfinished = new List<string>(2);
				foreach (string level in car.levelsFinishedToUnlock)
				{
					if (!Scores.IsLevelFinished(level))
					{
						unfinished.Add(translator.Translate(level));
					}					
				}
				selectionName = translator.Translate("FinishFirstIn");
				// With levels A and B unfinished, the text becomes FinishFirstIn + " A\n" + "and
				// B\n", followed by ToUnlock and the vehicle name.
				for (int i = 0; i < unfinished.Count; i++)
				{
					string s = unfinished[i];
					// Joins the missing levels: a comma before each middle one of three or more,
					// "and" before the last one.
					if (i > 0 && i < unfinished.Count - 1)
					{
						selectionName += ",";
					}
					else if (i > 0 && i == unfinished.Count - 1)
					{
						selectionName += "and";
					}
					
					selectionName += " " + s + "\n";					
				}				
				selectionName += " " + translator.Translate("ToUnlock") + " " + car.vehicleScreenName + "!";
			}
        }
		
		// The Play object's flag follows every selection change, locked or not.
		GameObject.FindWithTag("Play").GetComponent<Play>().canPlay = canPlay;
	}
	
	Color basicColor;
	Color reducedColor;
	// Update is called once per frame
    void Update()
    {
				
        // Turns 20 degrees per second around Y, independent of frame rate.
        carParent.rotation = carParent.rotation * Quaternion.Euler(0, Time.deltaTime * 20f, 0);
		// The elastic menu is polled each frame because its button index equals the car index.
		if (eMenu.selection != selection)
		{
			SetObject(eMenu.selection);
		}	
		
		renderPlane.material.color = (canPlay ? basicColor : reducedColor);
	}
	
	void ChangeSelection(int cnt)
	{
		selection = Utils.CyclicAdd(selection, cnt, cars.Count);
		SetObject(selection);
	}
		
	void DrawStatBar(float value, string bar, string text, string title)
	{		
		GUI.DrawTexture(Master2D.Rectangle(bar), barBG);
		// Below 1/3 the bar is red, above 2/3 green, otherwise yellow; for example, 0.5 draws
		// yellow.
		GUI.color = (value < 0.3333f ? Color.red : (value > 0.6666f ? Color.green : Color.yellow));
		Utils.SimpleStatBar(Master2D.Rectangle(bar), barFG, value, Utils.DrainDirection.left);
		// Resets the tint so that the overlay and later GUI are drawn untinted.
		GUI.color = Color.white;
		Utils.SimpleStatBar(Master2D.Rectangle(bar), barOverlay, value, Utils.DrainDirection.left);
	}	
	
	void OnGUI()
	{
		// The stats block is drawn between statsFlyIn's Begin and End calls, and the header
		// between headerFlyIn's.
		statsFlyIn.BeginAnimate();
		Master2D.Image("STATS");
		Master2D.TextWithDropShadow("STAT_ACCEL_TITLE", translator.Translate("Acceleration"), statsStyle, Color.black, Vector2.one);
		Master2D.TextWithDropShadow("STAT_SPEED_TITLE", translator.Translate("Speed"), statsStyle, Color.black, Vector2.one);
		Master2D.TextWithDropShadow("STAT_HANDLING_TITLE", translator.Translate("Handling"), statsStyle, Color.black, Vector2.one);
						
		DrawStatBar(cars[selection].GetComponent<CarInterface>().accelleration, "STAT_ACCEL_BAR", "STAT_ACCEL_TITLE", "Translate");
		DrawStatBar(cars[selection].GetComponent<CarInterface>().speed, "STAT_SPEED_BAR", "STAT_SPEED_TITLE", "Translate");
		DrawStatBar(cars[selection].GetComponent<CarInterface>().handling, "STAT_HANDLING_BAR", "STAT_HANDLING_TITLE", "Translate");
		statsFlyIn.EndAnimate();
		GUI.Label(Master2D.Rectangle("DRIVER_NAME"), selectionName, nameStyle);
		
		headerFlyIn.BeginAnimate();
		Master2D.Image("SELECTION_TITLE");
		headerFlyIn.EndAnimate();
	}
}
