// The karts: one prefab per car (what the editor's prefab files held) and the shared scene "Cars"
// whose CarSelection spawns them.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Kart prefabs for the five colours. The first CarsScene after Register builds them, and every
	/// later load of "Cars" reuses them. Register sets this back to null, so a new Boot builds them
	/// again.
	/// </summary>
	static List<GameObject> carPrefabs;

	static void CarsScene()
	{
		if (carPrefabs == null)
		{
			// Colour order fixes identity and rank: index i gives VehicleIdentity value i + 1 and
			// rank i, so Green, at index 2, gets identity value 3 and rank 2.
			carPrefabs = new List<GameObject>();
			string[] colours = { "Red", "Blue", "Green", "Yellow", "Purple" };
			for (int i = 0; i < colours.Length; i++)
			{
				carPrefabs.Add(Kart(colours[i], (VehicleIdentity)(i + 1), i));
			}
		}
		// Each CarSelection gets its own list, so changes it makes to the list leave the cache
		// unchanged, while the prefab objects themselves stay shared.
		Make("Cars").AddComponent<CarSelection>().carPrefabs = new List<GameObject>(carPrefabs);
	}

	/// <summary>
	/// Placeholder mesh with no vertices, only bounds of the given size around the origin, so
	/// renderers have an extent but draw nothing.
	/// </summary>
	static Mesh Cube(string name, Vector3 size)
	{
		Mesh mesh = new Mesh();
		mesh.name = name;
		mesh.bounds = new Bounds(Vector3.zero, size);
		return mesh;
	}

	static GameObject Visual(string name, Transform parent, Vector3 localPos, Vector3 size)
	{
		GameObject go = Make(name, null, parent);
		go.transform.localPosition = localPos;
		go.AddComponent<MeshFilter>().sharedMesh = Cube(name, size);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
		return go;
	}

	/// <summary>
	/// With the body's clips, idle, leanLeft and leanRight loop while stretchOut, stretchIn and
	/// compress play once.
	/// </summary>
	static Animation Animated(GameObject go, params string[] clips)
	{
		Animation anim = go.AddComponent<Animation>();
		foreach (string clip in clips)
		{
			AnimationState state = anim.AddState(clip, 1f);
			// Poses held while steering or idling loop; one-off moves play once.
			state.wrapMode = clip == "idle" || clip.StartsWith("lean") || clip.StartsWith("turn") ? WrapMode.Loop : WrapMode.Once;
		}
		return anim;
	}

	static ParticleEmitter Emitter(string name, Transform parent, bool particlesShader)
	{
		GameObject go = Make(name, null, parent);
		ParticleEmitter pe = go.AddComponent<ParticleEmitter>();
		// Emitters start switched off, so nothing spawns until a component turns emit on; the
		// podium's confetti is the one switched on at build time. Each emits 20 to 40 particles a
		// second that live 0.5 to 1 second.
		pe.emit = false;
		pe.minEmission = 20;
		pe.maxEmission = 40;
		pe.minEnergy = 0.5f;
		pe.maxEnergy = 1f;
		ParticleRenderer pr = go.AddComponent<ParticleRenderer>();
		// Additive for the glowing effects (boost flame, stars, speed stripes, confetti); Diffuse
		// for dust, splashes and goo bubbles.
		pr.sharedMaterial = new Material(Shader.Find(particlesShader ? "Particles/Additive" : "Diffuse"));
		return pe;
	}

	static GameObject Kart(string colour, VehicleIdentity id, int rank)
	{
		return Host.Prefab("Kart " + colour, root =>
		{
			// The missile prefab's layerMask in Track.cs is built from this same layer name.
			root.layer = LayerMask.NameToLayer("Vehicle");
			Rigidbody rb = root.AddComponent<Rigidbody>();
			rb.mass = 10f;
			rb.drag = 0.2f;
			rb.angularDrag = 2f;
			BoxCollider box = root.AddComponent<BoxCollider>();
			// The collider matches the body visual below: same 1.2 x 0.5 x 2 size, centred 0.35
			// up.
			box.center = new Vector3(0, 0.35f, 0);
			box.size = new Vector3(1.2f, 0.5f, 2f);

			GameObject body = Visual("Body", root.transform, new Vector3(0, 0.35f, 0), new Vector3(1.2f, 0.5f, 2f));
			Animation bodyAnim = Animated(body, "idle", "leanLeft", "leanRight", "stretchOut", "stretchIn", "compress");
			// Driver and co-driver hang under the body, not the root, so they move with its
			// transform.
			GameObject driver = Visual("Driver", body.transform, new Vector3(0, 0.5f, -0.2f), new Vector3(0.4f, 0.6f, 0.4f));
			Animation driverAnim = Animated(driver, "idle", "turn left", "turn right", "win", "lose", "crash");
			GameObject coDriver = Visual("CoDriver", body.transform, new Vector3(0.3f, 0.5f, -0.6f), new Vector3(0.3f, 0.4f, 0.3f));
			Animation coAnim = Animated(coDriver, "idle", "turn left", "turn right", "win", "lose", "crash", "throw");

			Make("Plane", "Plane", root.transform);
			GameObject shadow = Make("Shadow", null, root.transform);
			shadow.transform.localPosition = new Vector3(0, 2, 0);
			Projector projector = shadow.AddComponent<Projector>();
			projector.orthographic = true;
			projector.orthoGraphicSize = 1.2f;
			Make("CenterOfMass", null, root.transform).AddComponent<CenterOfMass>().transform.localPosition = new Vector3(0, 0.1f, 0);

			string[] wheelNames = { "FL", "FR", "RL", "RR" };
			for (int i = 0; i < 4; i++)
			{
				GameObject wheel = Make("Wheel" + wheelNames[i], null, root.transform);
				// Even indices are left (x -0.6) and odd ones right (x 0.6); the first two are
				// front (z 0.8). For i = 3, RR: x 0.6, z -0.8, a rear wheel.
				wheel.transform.localPosition = new Vector3(i % 2 == 0 ? -0.6f : 0.6f, 0.15f, i < 2 ? 0.8f : -0.8f);
				WheelControl wc = wheel.AddComponent<WheelControl>();
				wc.wheelType = i < 2 ? WheelLocation.front : WheelLocation.rear;
				Visual("Graphic", wheel.transform, Vector3.zero, new Vector3(0.2f, 0.62f, 0.62f));
				wc.terrainEffects = new List<WheelTerrainEffect>();
				// One dust effect per terrain type, the same two types the track's
				// TerrainInformation lists in its layerTypes.
				foreach (TerrainType type in new[] { TerrainType.grass, TerrainType.sand })
				{
					GameObject dust = Make("Dust " + type, null, wheel.transform);
					WheelTerrainEffect effect = dust.AddComponent<WheelTerrainEffect>();
					effect.terrainType = type;
					effect.velocityTreshold = 2f;
					Emitter("Particles", dust.transform, false);
					wc.terrainEffects.Add(effect);
				}
				GameObject splash = Make("Splash", null, wheel.transform);
				wc.waterSplashEffect = splash.AddComponent<WheelWaterSplash>();
				Emitter("Particles", splash.transform, false);
			}

			GameObject flame = Make("BoostFlame", null, root.transform);
			// Placed just behind the body, whose back face is at z -1.
			flame.transform.localPosition = new Vector3(0, 0.4f, -1.1f);
			flame.AddComponent<BoostFlame>();
			Emitter("Particles", flame.transform, true);

			GameObject toast = Make("Toast", null, root.transform);
			ToastEffect toastEffect = toast.AddComponent<ToastEffect>();
			toastEffect.emitters = new[] { Emitter("Stars", toast.transform, true) };
			// The toast effect has one star emitter and no objects to show.
			toastEffect.shownObjects = new GameObject[0];

			ParticleEmitter stripes = Emitter("SpeedStripes", root.transform, true);

			root.AddComponent<VehicleSetup>();
			root.AddComponent<Engine>();
			VehicleControls controls = root.AddComponent<VehicleControls>();
			controls.bodyGraphic = body;
			controls.carAnimation = bodyAnim;
			controls.props = new AnimationProperties();
			controls.landSoundID = "suspension";
			CarEffects effects = root.AddComponent<CarEffects>();
			effects.toastEffect = toastEffect;
			effects.speedEmitter = stripes;
			root.AddComponent<RacePosition>();
			CarInterface ci = root.AddComponent<CarInterface>();
			// "Red" gives screenID "RED_DRIVER" and vehicleNameID "RED_KART", while the textures
			// keep the colour's case, as in "mug_Red".
			string upper = colour.ToUpperInvariant();
			ci.screenID = upper + "_DRIVER";
			ci.vehicleNameID = upper + "_KART";
			ci.HUDMug = Tex("mug_" + colour);
			ci.mainMenuIcon = Tex("icon_" + colour);
			ci.resultIcon = Tex("result_" + colour);
			ci.vehicleID = id;
			ci.sortRank = rank;
			// Stats trade off by rank: rank 0 (Red) has acceleration 0.4, speed 0.8 and handling
			// 0.3, and rank 4 (Purple) has 0.8, 0.4 and 0.9.
			ci.accelleration = 0.4f + 0.1f * rank;
			ci.speed = 0.8f - 0.1f * rank;
			ci.handling = 0.3f + 0.15f * rank;
			// Purple is the one kart with unlock conditions: both track scene names, matching the
			// Scores' "UNLOCKED_PURPLE" text ID in Track.cs.
			if (id == VehicleIdentity.Purple)
				ci.levelsFinishedToUnlock = new List<string> { "BikiniBottom", "Central Park Zoo" };
			root.AddComponent<Inventory>();
			DriverAnimation da = root.AddComponent<DriverAnimation>();
			da.driver = driverAnim;
			da.coDrivers = new List<Animation> { coAnim };
			// Every kart prefab carries both PlayerDriver and AIDriver.
			root.AddComponent<PlayerDriver>();
			root.AddComponent<AIDriver>();
		});
	}
}
