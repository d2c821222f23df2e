// The scenes, built in code: the smallest objects each scene needs (what the editor's scene and
// prefab files held), with blank placeholder art.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Each scene name maps to its builder; the two tracks share TrackScene, differing only in the
	/// course index.
	/// </summary>
	public static void Register()
	{
		Host.RegisterScene("_LoadingScreen", LoadingScreenScene);
		Host.RegisterScene("_TrackSelectionScreen", TrackSelectionScene);
		Host.RegisterScene("_CarSelectionScreen", CarSelectionScene);
		Host.RegisterScene("_LevelLoadingScreen", LevelLoadingScene);
		Host.RegisterScene("BikiniBottom", () => TrackScene(0));
		Host.RegisterScene("Central Park Zoo", () => TrackScene(1));
		Host.RegisterScene("_TournamentResult", TournamentResultScene);
		Host.RegisterScene("_Highscores", HighscoresScene);
		Host.RegisterScene("Cars", CarsScene);
		// Clears the kart prefab cache so the next load of "Cars" rebuilds the karts.
		carPrefabs = null;
	}

	static Texture2D Tex(string name)
	{
		// Loads from the Resources folder under Textures, cast to Texture2D: Tex("bar") reads
		// "Textures/bar".
		return (Texture2D)Resources.Load("Textures/" + name, typeof(Texture2D));
	}

	/// <summary>
	/// Styles carry only a font size; every other setting keeps its GUIStyle default.
	/// </summary>
	static GUIStyle Style(int size)
	{
		GUIStyle s = new GUIStyle();
		s.fontSize = size;
		return s;
	}

	static GameObject Make(string name, string tag = null, Transform parent = null)
	{
		// A null tag leaves the object's default tag, and a null parent leaves it at the scene
		// root.
		GameObject go = new GameObject(name);
		if (tag != null)
			go.tag = tag;
		if (parent != null)
			go.transform.parent = parent;
		return go;
	}

	static Camera MakeCamera(string name, string tag, Vector3 pos, Transform parent = null)
	{
		GameObject go = Make(name, tag, parent);
		// The position is in world space, set after any parenting.
		go.transform.position = pos;
		return go.AddComponent<Camera>();
	}

	static void Music()
	{
		Make("MenuMusic").AddComponent<MenuMusic>();
	}

	// The two tracks and the cup of both; every scene that reads Levels has this object first.
	static void LevelsObject()
	{
		Levels levels = Make("Levels").AddComponent<Levels>();
		levels.levelData = new List<Levels.LevelData>();
		string[] ids = { "BIKINI_BOTTOM", "CENTRAL_PARK_ZOO" };
		string[] scenes = { "BikiniBottom", "Central Park Zoo" };
		// Index i is both the level's rank and its art suffix: BikiniBottom gets rank 0, "thumb_0"
		// and "loading_0".
		for (int i = 0; i < 2; i++)
		{
			Levels.LevelData data = new Levels.LevelData();
			data.screenID = ids[i];
			data.levelName = scenes[i];
			data.rank = i;
			data.mainMenuThumb = Tex("thumb_" + i);
			data.loadingScreenBackground = Tex("loading_" + i);
			levels.levelData.Add(data);
		}
		Levels.TournamentData cup = new Levels.TournamentData();
		cup.cupNameID = "CUP_ALL";
		cup.cupImage = Tex("cup");
		// The cup's indices point into levelData, covering both levels in list order.
		cup.indices = new List<int> { 0, 1 };
		levels.tournamentData = new List<Levels.TournamentData> { cup };
	}

	static void LoadingScreenScene()
	{
		Make("LoadingScreen").AddComponent<LoadingScreen>().barFG = Tex("bar");
	}

	static void TrackSelectionScene()
	{
		LevelsObject();
		Music();
		LevelSelect select = Make("LevelSelect").AddComponent<LevelSelect>();
		select.trackTitleStyle = Style(24);
		select.tournamentNameStyle = Style(22);
		select.tournamentRowStyle = Style(16);
		select.difficultyPreStyle = Style(14);
		select.difficultyStyle = Style(14);
		select.backgroundLineStyle = Style(12);
		select.titleBG = Tex("title_bg");
		select.normalBG = Tex("row_bg");
		select.selectDot = Tex("dot_on");
		select.unselectDot = Tex("dot_off");
		select.frameFlyIn = new FlyInAnimation();
		select.headerFlyIn = new FlyInAnimation();
		// The Play object is tagged "Play" and told which screen it belongs to.
		PlayButton(Play.ScreenType.levelSelect);
	}

	static void PlayButton(Play.ScreenType type)
	{
		Play play = Make("Play", "Play").AddComponent<Play>();
		play.type = type;
		play.buttonFlyIn = new FlyInAnimation();
	}

	static void Loader(params string[] scenes)
	{
		// The car selection, track and podium scenes each ask this loader, tagged "Loader", for
		// "Cars", the scene whose CarSelection spawns the karts.
		Make("Loader", "Loader").AddComponent<AdditiveSceneLoader>().scenes = new List<string>(scenes);
	}

	static void CarSelectionScene()
	{
		Music();
		GameObject root = Make("CarSelectionScreen");
		CarSelectionScreen screen = root.AddComponent<CarSelectionScreen>();
		// The mirror camera sits at the car camera's position reflected in the plane y = 0: (0,
		// 1.5, -6) becomes (0, -1.5, -6).
		screen.carCamera = MakeCamera("CarCamera", "MainCamera", new Vector3(0, 1.5f, -6));
		screen.mirrorCamera = MakeCamera("MirrorCamera", null, new Vector3(0, -1.5f, -6));
		// An empty transform, given to the screen as its carParent.
		screen.carParent = Make("Turntable").transform;
		GameObject plane = Make("MirrorPlane");
		plane.transform.position = new Vector3(0, 0, 4);
		MeshRenderer planeRenderer = plane.AddComponent<MeshRenderer>();
		planeRenderer.sharedMaterial = new Material(Shader.Find("Diffuse"));
		screen.renderPlane = planeRenderer;
		screen.eMenu = Make("CarMenu").AddComponent<ElasticMenu>();
		screen.alphaSet = Shader.Find("AlphaSet");
		screen.barBG = Tex("bar_bg");
		screen.barFG = Tex("bar");
		screen.barOverlay = Tex("bar_overlay");
		screen.statsStyle = Style(16);
		screen.nameStyle = Style(22);
		screen.vehicleNameStyle = Style(18);
		screen.lockedIcon = Tex("locked");
		screen.lockedMat = new Material(Shader.Find("Locked"));
		screen.lockedMat2 = new Material(Shader.Find("LockedOutline"));
		screen.headerFlyIn = new FlyInAnimation();
		screen.statsFlyIn = new FlyInAnimation();
		PlayButton(Play.ScreenType.carSelect);
		Loader("Cars");
	}

	static void LevelLoadingScene()
	{
		LevelsObject();
		Music();
		GameObject root = Make("LevelLoadingScreen");
		Tips tips = root.AddComponent<Tips>();
		tips.generalTips = new TipSet();
		// General tips plus one set per level, keyed by the same scene names Register uses.
		tips.generalTips.tipIDs = new List<string> { "TIP_JUMP", "TIP_ITEMS", "TIP_RESPAWN" };
		TipSet bikini = new TipSet();
		bikini.levelName = "BikiniBottom";
		bikini.tipIDs = new List<string> { "TIP_BIKINIBOTTOM" };
		TipSet zoo = new TipSet();
		zoo.levelName = "Central Park Zoo";
		zoo.tipIDs = new List<string> { "TIP_ZOO" };
		tips.levelTipSets = new List<TipSet> { bikini, zoo };
		LevelLoadingScreen screen = root.AddComponent<LevelLoadingScreen>();
		screen.tips = tips;
		screen.barFG = Tex("bar");
		screen.button = Style(20);
		screen.tip = Style(18);
		root.AddComponent<DrawBackground>();
		// Controls start enabled here, while the tracks build theirs disabled.
		ControlsObject(true);
	}

	static Controls ControlsObject(bool shown)
	{
		// Tagged "Controls"; shown sets whether the component starts enabled.
		GameObject go = Make("Controls", "Controls");
		Controls controls = go.AddComponent<Controls>();
		controls.controlExplanation = Style(14);
		controls.wideControl = Style(14);
		controls.smallControl = Style(14);
		controls.button = Style(16);
		controls.enabled = shown;
		return controls;
	}

	static void HighscoresScene()
	{
		// The root shares the scene's name and is tagged "Highscores".
		GameObject root = Make("_Highscores", "Highscores");
		Highscores scores = root.AddComponent<Highscores>();
		// The table reads from this same Highscores component, which is set to load its scores on
		// start.
		scores.loadHighscoresOnStart = true;
		HighscoreInterface table = root.AddComponent<HighscoreInterface>();
		table.highscores = scores;
		table.evenBG = Tex("row_even");
		table.oddBG = Tex("row_odd");
		table.tableEntry = Style(14);
		table.midEntry = Style(14);
		table.headerLeft = Style(16);
		table.headerMiddle = Style(16);
		table.headerRight = Style(16);
		table.button = Style(16);
		// The camera is parented under the root, 10 back from the origin.
		MakeCamera("HighscoreCamera", "MainCamera", new Vector3(0, 0, -10), root.transform);
		GameObject background = Make("Background", null, root.transform);
		// The background gets a renderer but no mesh; the table keeps its transform.
		background.AddComponent<MeshRenderer>();
		table.background = background.transform;
		Make("Unity3dProxy", null, root.transform).AddComponent<Unity3dProxy>();
	}
}
