// The two tracks (a closed course of waypoints, start locations, item pick-ups, a ramp, a pool of
// water, terrain, the HUD, the camera with its intro, the race and the scores) and the podium scene.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	// Course corners of each track, driven in this order; the first is the start/finish line.
	static readonly Vector3[][] courses =
	{
		new[] { new Vector3(0, 0, -40), new Vector3(60, 0, -40), new Vector3(80, 0, -20), new Vector3(80, 0, 20), new Vector3(60, 0, 40), new Vector3(-60, 0, 40), new Vector3(-80, 0, 20), new Vector3(-80, 0, -20), new Vector3(-60, 0, -40) },
		new[] { new Vector3(0, 0, -50), new Vector3(40, 0, -50), new Vector3(60, 0, -30), new Vector3(60, 0, 30), new Vector3(30, 0, 55), new Vector3(-30, 0, 55), new Vector3(-60, 0, 30), new Vector3(-60, 0, -30), new Vector3(-40, 0, -50) },
	};

	/// <summary>
	/// Item prefabs keyed "rocket", "missile" and "goo", built on the first Items call and reused
	/// by each later track load.
	/// </summary>
	static Dictionary<string, GameObject> itemPrefabs;

	/// <summary>
	/// A box collider at a world pose on a named layer; trigger is set for waypoints, item boxes
	/// and the ramp exit.
	/// </summary>
	static GameObject Solid(string name, string layer, Vector3 pos, Vector3 size, Quaternion rot, bool trigger = false, string tag = null)
	{
		GameObject go = Make(name, tag);
		go.layer = LayerMask.NameToLayer(layer);
		go.transform.position = pos;
		go.transform.rotation = rot;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return go;
	}

	/// <summary>
	/// A null texture leaves the icon blank (item, warning and portrait icons). frames is 10 for
	/// the digits, 4 for the rank and 3 for the laps, and icons that name an element get an empty
	/// Rect.
	/// </summary>
	static HUDIcon Icon(string name, Transform parent, string texture, Rect rect, int frames = 1, string element = null)
	{
		GameObject go = Make(name, null, parent);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("HUD"));
		HUDIcon icon = go.AddComponent<HUDIcon>();
		icon.texture = texture == null ? null : Tex(texture);
		icon.rect = rect;
		icon.frames = frames;
		icon.element = element;
		return icon;
	}

	static HUDIcon[] Digits(string name, Transform parent, float x)
	{
		// Two 20 x 30 icons side by side, at x and x + 20 with y 20. Minutes, seconds and
		// hundredths, at 100, 150 and 200, so leave a 10 gap after each pair.
		return new[] { Icon(name + "0", parent, "digits", new Rect(x, 20, 20, 30), 10), Icon(name + "1", parent, "digits", new Rect(x + 20, 20, 20, 30), 10) };
	}

	static void TrackScene(int index)
	{
		LevelsObject();
		Vector3[] c = courses[index];
		// The pool centres on the middle of the first straight: (30, 0, -40) on track 0 and (20,
		// 0, -50) on track 1.
		Ground(Vector3.Lerp(c[0], c[1], 0.5f));
		Course(c);
		Items(c);

		// A ramp on the long back straight, its exit trigger at the top.
		Vector3 rampAt = Vector3.Lerp(c[4], c[5], 0.5f);
		// On track 0 the ramp sits at (0, 0, 40), halfway from (60, 0, 40) to (-60, 0, 40),
		// heading toward -x.
		Quaternion rampHeading = Quaternion.LookRotation(c[5] - c[4]);
		// Pitching -6 degrees about its own x axis raises the ramp's far end, so the 10-long
		// ramp's front edge is about 0.5 above its centre.
		GameObject ramp = Solid("Ramp", "Road", rampAt + new Vector3(0, -0.1f, 0), new Vector3(10, 1, 10), rampHeading * Quaternion.Euler(-6, 0, 0));
		ramp.AddComponent<Ramp>();
		// The exit trigger lies 5.5 ahead of the ramp centre, just past its 5-long front half, 1.5
		// up and 10 wide like the ramp.
		GameObject exit = Solid("RampExit", "CarTrigger", rampAt + rampHeading * new Vector3(0, 1.5f, 5.5f), new Vector3(10, 3, 1), rampHeading, true);
		RampExitTrigger rampExit = exit.AddComponent<RampExitTrigger>();
		rampExit.boostWhenExit = true;
		rampExit.exitBoostPower = 1.2f;
		rampExit.landingBoostPower = 1.2f;

		GameObject water = Make("Water", "InteractiveWater");
		// The water surface is at -0.15, between the road at 0 and the pool bed's top at -0.3.
		water.transform.position = new Vector3(0, -0.15f, 0);
		water.AddComponent<WaterBob>();

		TerrainInformation terrain = Make("Terrain", "TerrainInformation").AddComponent<TerrainInformation>();
		terrain.area = new Bounds(Vector3.zero, new Vector3(200, 10, 200));
		// The eight weights are four cells of two values each, in layerTypes order: the first
		// cell's 0.1, 0.9 is grass 0.1, sand 0.9.
		terrain.layerTypes = new[] { TerrainType.grass, TerrainType.sand };
		// 2 x 2 cells: sand in the south-west, grass in the north-east, mixed elsewhere.
		terrain.weights = new[] { 0.1f, 0.9f, 0.5f, 0.5f, 0.5f, 0.5f, 0.9f, 0.1f };

		Make("Skidmarks", "SkidmarkGenerator").AddComponent<SkidmarkGenerator>();

		GameObject cam = Make("Main Camera", "MainCamera");
		cam.transform.position = new Vector3(0, 10, -60);
		cam.AddComponent<Camera>();
		cam.AddComponent<CameraControl>();
		// The follow script starts disabled, and the intro has no shots.
		cam.AddComponent<CameraFollowPlayer>().enabled = false;
		Make("Intro", "Intro").AddComponent<CameraIntroPhase>().shots = new Transform[0];

		Hud();
		ControlsObject(false);
		Make("Race", "Race").AddComponent<RacePhase>().countdownStyle = Style(48);
		Make("Scores").AddComponent<Scores>().unlockTextID = "UNLOCKED_PURPLE";
		LevelInformation info = Make("LevelInformation").AddComponent<LevelInformation>();
		info.levelMaxTime = 240;
		info.levelMaxScore = 1000;
		// The karts come from the "Cars" scene this loader loads.
		Loader("Cars");
	}

	// Flat road at height 0 around a pool 0.3 lower on the first straight, under the water.
	static void Ground(Vector3 pool)
	{
		// half is half the pool's side and size the ground's side. For track 0 (pool at x 30, z
		// -40) the four slabs span x -150 to 20, x 40 to 150, z -30 to 150 and z -150 to -50,
		// leaving a 20 x 20 hole over x 20 to 40, z -50 to -30.
		float half = 10;
		float size = 300;
		Quaternion flat = Quaternion.identity;
		Solid("Ground West", "Road", new Vector3((-size / 2 + pool.x - half) / 2, -0.5f, 0), new Vector3(size / 2 + pool.x - half, 1, size), flat);
		Solid("Ground East", "Road", new Vector3((size / 2 + pool.x + half) / 2, -0.5f, 0), new Vector3(size / 2 - pool.x - half, 1, size), flat);
		Solid("Ground North", "Road", new Vector3(pool.x, -0.5f, (size / 2 + pool.z + half) / 2), new Vector3(2 * half, 1, size / 2 - pool.z - half), flat);
		Solid("Ground South", "Road", new Vector3(pool.x, -0.5f, (-size / 2 + pool.z - half) / 2), new Vector3(2 * half, 1, size / 2 + pool.z - half), flat);
		// The pool bed is 1 thick and centred at -0.8, so its top is at -0.3; it sits on the
		// Surface layer, not Road.
		Solid("Pool Bed", "Surface", new Vector3(pool.x, -0.8f, pool.z), new Vector3(2 * half, 1, 2 * half), flat);
	}

	static void Course(Vector3[] corners)
	{
		Curve curve = Make("Course").AddComponent<Curve>();
		Waypoint first = null, last = null;
		for (int i = 0; i < corners.Length; i++)
		{
			// Each waypoint faces from the previous corner to the next: on track 0, waypoint 0
			// gets (60, 0, -40) - (-60, 0, -40) = (120, 0, 0) and faces +x.
			Vector3 dir = corners[(i + 1) % corners.Length] - corners[(i + corners.Length - 1) % corners.Length];
			// A 30 wide, 6 high, 2 deep trigger wall, 2 above the corner.
			GameObject go = Solid("Waypoint " + i, "CarTrigger", corners[i] + Vector3.up * 2, new Vector3(30, 6, 2), Quaternion.LookRotation(dir), true);
			Waypoint wp = go.AddComponent<Waypoint>();
			wp.isStart = i == 0;
			curve.points.Add(go.transform);
			if (last != null)
				last.next = wp;
			else
				first = wp;
			last = wp;
		}
		// Closes the ring: the last waypoint's next is the first, so following next never runs
		// out.
		last.next = first;

		// The curve's own points, evenly spaced along the line through the corners: Bullet and the
		// drivers take equal steps of its parameter as equal distances.
		Vector3[] even = new Vector3[24];
		for (int k = 0; k < even.Length; k++)
			even[k] = curve.Evaluate(curve.Reparameterize((float)k / even.Length, 18));
		curve.points.Clear();
		foreach (Vector3 p in even)
		{
			Transform point = Make("Course Point").transform;
			point.position = p;
			curve.points.Add(point);
		}

		// The grid: the player's spot and three more behind the start line, facing the course.
		Quaternion heading = Quaternion.LookRotation(corners[1] - corners[0]);
		Vector3 back = heading * Vector3.back;
		Vector3 side = heading * Vector3.right;
		for (int i = 0; i < 4; i++)
		{
			GameObject spot = Make("Start " + i, "StartLocation");
			// Row i / 2 and side i % 2: spots 0 and 1 are 6 behind the line and 2 and 3 are 11
			// behind. Even i are 3 to the left and odd i 3 to the right, all 0.5 up.
			spot.transform.position = corners[0] + back * (6 + 5 * (i / 2)) + side * (i % 2 == 0 ? -3 : 3) + Vector3.up * 0.5f;
			spot.transform.rotation = heading;
			spot.AddComponent<StartPosition>().type = i == 0 ? StartPositionType.player : StartPositionType.normal;
		}
	}

	static void Items(Vector3[] corners)
	{
		if (itemPrefabs == null)
			itemPrefabs = ItemPrefabs();
		ItemListing listing = Make("Items").AddComponent<ItemListing>();
		Item rocket = new Item();
		rocket.spawnedObjectPrefab = itemPrefabs["rocket"];
		rocket.icon = Tex("item_rocket");
		// Each oddsPerRank has four entries, like the four start spots; the rocket's rise from 0.1
		// to 0.6 while the goo's fall from 0.6 to 0.2.
		rocket.oddsPerRank = new List<float> { 0.1f, 0.3f, 0.5f, 0.6f };
		Item missile = new Item();
		missile.spawnedObjectPrefab = itemPrefabs["missile"];
		missile.icon = Tex("item_missile");
		// The rocket keeps Item's default type, while the missile is thrown.
		missile.type = Item.ItemType.thrown;
		missile.oddsPerRank = new List<float> { 0.3f, 0.4f, 0.3f, 0.2f };
		Item goo = new Item();
		goo.spawnedObjectPrefab = itemPrefabs["goo"];
		goo.icon = Tex("item_goo");
		// The co-driver throws it (DriverAnimation plays "throw" on a Hypnotee).
		goo.type = Item.ItemType.Hypnotee;
		goo.oddsPerRank = new List<float> { 0.6f, 0.3f, 0.2f, 0.2f };
		listing.items = new List<Item> { rocket, missile, goo };
		// Offered only while the next racer is no farther than this: at any distance on these courses.
		foreach (Item item in listing.items)
			item.minimumDistanceToNextRacer = 1000;

		// A row of pick-ups across the course after the first and the fifth corner.
		foreach (int i in new[] { 1, 5 })
		{
			// Each row sits at the midpoint of the segment after corner i, three boxes 6 apart
			// across it and 1 up. i + 1 stays below the corner count, so no wrap is needed.
			Vector3 at = Vector3.Lerp(corners[i], corners[i + 1], 0.5f);
			Quaternion heading = Quaternion.LookRotation(corners[i + 1] - corners[i]);
			for (int k = -1; k <= 1; k++)
				Solid("ItemBox", "Item", at + heading * new Vector3(k * 6, 1, 0), new Vector3(3, 2, 3), heading, true, "ItemPickup");
		}
	}

	static Dictionary<string, GameObject> ItemPrefabs()
	{
		Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		// The rocket's visible model is its own prefab, handed to Bullet rather than built into
		// the rocket.
		GameObject rocketModel = Host.Prefab("Rocket Model", go =>
		{
			go.AddComponent<MeshFilter>().sharedMesh = Cube("rocket", new Vector3(1, 1, 2));
			go.AddComponent<MeshRenderer>();
			go.AddComponent<RocketAppear>();
		});
		prefabs["rocket"] = Host.Prefab("Rocket", go =>
		{
			Bullet bullet = go.AddComponent<Bullet>();
			bullet.bulletModelPrefab = rocketModel;
			bullet.speed = 60;
			bullet.baseSpeed = 25;
			// Low enough that the karts it passes are hit (BoostPusher).
			bullet.height = 0.6f;
			bullet.minHeight = 0.4f;
		});
		// The explosion emitter starts off, like those made by Emitter.
		GameObject poof = Host.Prefab("Explosion", go => go.AddComponent<ParticleEmitter>().emit = false);
		prefabs["missile"] = Host.Prefab("Missile", go =>
		{
			go.tag = "Missile";
			go.transform.position = new Vector3(0, 1, 4);
			go.layer = LayerMask.NameToLayer("Item");
			Rigidbody rb = go.AddComponent<Rigidbody>();
			rb.useGravity = false;
			rb.drag = 2;
			go.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 1);
			Missile missile = go.AddComponent<Missile>();
			// Only the Vehicle layer's bit is set, the layer the kart prefabs use.
			missile.layerMask = 1 << LayerMask.NameToLayer("Vehicle");
			missile.poofPrefab = poof;
			go.AddComponent<BulletRaycaster>();
		});
		GameObject gooPatch = Host.Prefab("Goo", go =>
		{
			go.layer = LayerMask.NameToLayer("Item");
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = new Vector3(4, 2, 4);
			box.isTrigger = true;
			// The goo decal is a projector 3 above the patch.
			GameObject decal = Make("Decal", null, go.transform);
			decal.transform.localPosition = Vector3.up * 3;
			decal.AddComponent<Projector>().material = new Material(Shader.Find("Projector/Goo"));
			Emitter("Bubbles", go.transform, false);
			// Strong enough to spin a kart of mass 10 right round.
			go.AddComponent<Goo>().power = 1000;
		});
		prefabs["goo"] = Host.Prefab("Goo Projectile", go =>
		{
			go.transform.position = new Vector3(1.5f, 0.5f, 0);
			go.layer = LayerMask.NameToLayer("Item");
			go.AddComponent<Rigidbody>();
			go.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
			// The goo travels as a small physics projectile holding the patch prefab in gooPrefab.
			go.AddComponent<GooProjectile>().gooPrefab = gooPatch;
		});
		return prefabs;
	}

	static void Hud()
	{
		GameObject go = Make("HUD", "HUD");
		Transform t = go.transform;
		HUD hud = go.AddComponent<HUD>();
		hud.icon = Tex("missile_warning");
		// Rank, lap and digit icons have fixed rects; those that name a layout element (sound,
		// full screen, help, exit) get an empty Rect instead.
		hud.ranking = Icon("Rank", t, "ranks", new Rect(20, 520, 60, 60), 4);
		hud.laps = Icon("Lap", t, "laps", new Rect(860, 20, 80, 30), 3);
		hud.bgIcon = Icon("ItemBackground", t, "item_bg", new Rect(440, 10, 80, 80));
		hud.itemIcon = Icon("Item", t, null, new Rect(450, 20, 60, 60));
		hud.warningIndicator = Icon("MissileWarning", t, null, new Rect(0, 0, 64, 64));
		// The starting textures, sound_all and windowed, are the first of audioTextures and the
		// second of fullScreenTextures.
		hud.audioIndicator = Icon("Sound", t, "sound_all", new Rect(), 1, "SOUND_ICON");
		hud.fullScreenIndicator = Icon("FullScreen", t, "windowed", new Rect(), 1, "FULLSCREEN_ICON");
		hud.portraitIcon = Icon("Portrait", t, null, new Rect(20, 20, 64, 64));
		hud.minuteDigits = Digits("Minutes", t, 100);
		hud.secondDigits = Digits("Seconds", t, 150);
		hud.milliSecondsDigits = Digits("Hundredths", t, 200);
		hud.buttons = new[] { Icon("Help", t, "help", new Rect(), 1, "HELP_ICON"), Icon("Exit", t, "exit", new Rect(), 1, "EXIT_ICON") };
		// AVIcons holds the same two indicator icons, not copies.
		hud.AVIcons = new List<HUDIcon> { hud.audioIndicator, hud.fullScreenIndicator };
		hud.audioTextures = new[] { Tex("sound_all"), Tex("sound_effects"), Tex("sound_off") };
		hud.fullScreenTextures = new[] { Tex("fullscreen"), Tex("windowed") };
		hud.glowMaterial = new Material(Shader.Find("Particles/Additive"));

		MinimapDisplay map = Make("Minimap", null, t).AddComponent<MinimapDisplay>();
		map.map = Tex("minimap");
		map.playerDot = Tex("dot_player");
		map.racerDot = Tex("dot_racer");

		HUDGUI gui = go.AddComponent<HUDGUI>();
		gui.lapPopupStyle = Style(32);
		gui.popupStyle = Style(28);
		gui.buttonStyle = Style(16);
		gui.scoreNumberStyle = Style(24);
		gui.popupQueryStyle = Style(28);
		gui.submittedText = Style(16);
		gui.backgroundTexture = Tex("result_row");
		gui.raceResult = Tex("race_result");
		gui.tournamentResult = Tex("tournament_result");
		gui.highlight = Tex("highlight");
		gui.resultNumbers = new[] { Tex("first"), Tex("second"), Tex("third"), Tex("fourth") };
		// The standings' header shares the race results' three columns: its last one heads the points.
		gui.tournamentHeaderIds = new[] { "Rank", "Racer", "Points" };
	}

	static void TournamentResultScene()
	{
		Music();
		GameObject cam = Make("Main Camera", "MainCamera");
		cam.transform.position = new Vector3(0, 4, -14);
		cam.transform.rotation = Quaternion.Euler(10, 0, 0);
		cam.AddComponent<Camera>();
		Solid("Stage", "Road", new Vector3(0, -0.5f, 0), new Vector3(60, 1, 60), Quaternion.identity);
		TournamentResultScreen screen = Make("TournamentResult").AddComponent<TournamentResultScreen>();
		// The screen never plays its fly-in: no offset, so the Menu button and the ranks are in place.
		screen.buttonFlyIn = new FlyInAnimation();
		screen.buttonFlyIn.offset = Vector2.zero;
		GameObject confetti = Make("Confetti");
		// The one emitter switched on as built, so the confetti emits from scene load.
		Emitter("Confetti", confetti.transform, true).emit = true;
		screen.confetti = confetti;
		// Three rank entries for the three steps; fourth place and the car outside the cup get
		// spots but no icons.
		screen.rankIcons = new TournamentResultScreen.RankNumber[3];
		// Podium spots by rank: above the three steps (the winner's the highest), then on the stage
		// for the fourth and for the one car that was not in the cup (rank -1).
		float[] xs = { 0, -4, 4, -8, 8 };
		for (int i = 0; i < 5; i++)
		{
			// Step heights are 1.5, 1.0 and 0.5 for i = 0, 1, 2, each block centred at half its
			// height so it rests on the stage top at 0. Spots i = 3 and 4 stand on the stage at x
			// -8 and 8.
			float step = i < 3 ? 1.5f - 0.5f * i : 0;
			if (i < 3)
				Solid("Step " + i, "Road", new Vector3(xs[i], step / 2, 0), new Vector3(3.5f, step, 3.5f), Quaternion.identity);
			GameObject spot = Make("Podium " + i, "StartLocation");
			// The three podium spots are at height 4 whatever their step, and the attach points at
			// step + 2.5: 4, 3.5 and 3.
			spot.transform.position = new Vector3(xs[i], i < 3 ? 4 : 0.3f, 0);
			StartPosition sp = spot.AddComponent<StartPosition>();
			sp.type = StartPositionType.podium;
			sp.rank = i < 4 ? i : -1;
			if (i < 3)
			{
				TournamentResultScreen.RankNumber rn = new TournamentResultScreen.RankNumber();
				rn.element2D = "RANK_" + (i + 1);
				// Cups are 50 x 50 at x 380, 440 and 500, and each flash is 70 x 70 and 10 up and
				// left, so it centres on its cup. Both start at alpha 0.
				rn.cup = Icon("Cup " + i, screen.transform, "cup_" + (i + 1), new Rect(380 + 60 * i, 60, 50, 50));
				rn.cup.alpha = 0;
				rn.flash = Icon("Flash " + i, screen.transform, "flash", new Rect(370 + 60 * i, 50, 70, 70));
				rn.flash.alpha = 0;
				GameObject attach = Make("Attach " + i);
				attach.transform.position = new Vector3(xs[i], step + 2.5f, 0);
				rn.attachpoint = attach.transform;
				screen.rankIcons[i] = rn;
			}
		}
		Loader("Cars");
	}
}
