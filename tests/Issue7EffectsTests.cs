using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class Issue7EffectsTests
{
	static T Field<T>(object o, string name)
	{
		return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(o);
	}

	// TestGame.ToRace with the 100 frames the loading screen needs (it shows Start after 1.5 s).
	static void Race()
	{
		TestGame.Boot();
		TestGame.Run("frames 100", "click STARTBUTTON", "frames 60", "click PLAY", "frames 60", "click PLAY", "frames 120");
		for (int i = 0; i < 1000 && !RacePhase.inProgress; i++)
			Host.Frame();
		Assert.True(RacePhase.inProgress);
	}

	[Fact]
	public void Probe3()
	{
		var w = new StringWriter();
		Race();
		GameObject p = TestGame.Player();
		var rb = p.rigidbody;
		w.WriteLine("com " + rb.centerOfMass);
		var eng = p.GetComponent<Engine>();
		var fl = p.GetComponentInChildren<BoostFlame>().GetComponentInChildren<ParticleEmitter>();
		eng.boost = true;
		for (int i = 0; i < 30; i++) { Host.Frame(); if (i % 5 == 0) w.WriteLine($"boost {i} {fl.emit} {fl.minEmission:0.0}/{fl.maxEmission:0.0} n {fl.particleCount}"); }
		eng.boost = false;
		for (int i = 0; i < 30; i++) { Host.Frame(); if (i % 5 == 0) w.WriteLine($"unboost {i} {fl.emit} {fl.minEmission:0.0}/{fl.maxEmission:0.0} n {fl.particleCount}"); }
		var fx = p.GetComponent<CarEffects>();
		var cc = Camera.main.GetComponent<CameraControl>();
		w.WriteLine("cam script " + cc.currentScript + " fading " + cc.crossfading);
		var inv = p.GetComponent<Inventory>();
		inv.currentItem = Object.FindObjectOfType(typeof(ItemListing)) is ItemListing l ? l.items[0] : null;
		TestGame.Run("key Use");
		var follow = Camera.main.GetComponent<CameraFollowPlayer>();
		var pr = fx.speedEmitter.GetComponent<ParticleRenderer>();
		for (int i = 0; i < 200; i++) { Host.Frame(); if (i % 10 == 0) w.WriteLine($"rocket {i} pos {p.transform.position} stripes {fx.speedEmitter.emit} r {pr.enabled} a {Utils.GetColor(pr.material).a:0.00} df {follow.distanceFactor:0.00} camdist {(Camera.main.transform.position - p.transform.position).magnitude:0.0}"); }
		p.SendMessage("OnGoo", Color.green);
		var skid = TestGame.Find<SkidmarkGenerator>();
		for (int i = 0; i < 10; i++) Host.Frame();
		var marks = Field<SkidmarkGenerator.Skidmark[]>(skid, "marks");
		int next = Field<int>(skid, "next");
		w.WriteLine($"goo marks {skid.markCount} last color {marks[(next + marks.Length - 1) % marks.Length].color}");
		var da = p.GetComponent<DriverAnimation>();
		p.SendMessage("OnItemUse", Item.ItemType.Hypnotee);
		w.WriteLine("co throw " + da.coDrivers[0].IsPlaying("throw") + " driver throw " + da.driver.IsPlaying("throw"));
		TestGame.Run("axis Horizontal 1", "frames 30");
		var body = p.GetComponent<VehicleControls>().carAnimation;
		foreach (AnimationState st in body) if (st.enabled) w.WriteLine($"body {st.name} {st.weight:0.00}");
		foreach (AnimationState st in da.driver) if (st.enabled) w.WriteLine($"driver {st.name} {st.weight:0.00}");
		foreach (AnimationState st in da.coDrivers[0]) if (st.enabled) w.WriteLine($"co {st.name} {st.weight:0.00}");
		w.WriteLine(string.Join("\n", Host.log));
		File.WriteAllText("/tmp/w7/probe3.txt", w.ToString());
	}

	[Fact]
	public void Probe2()
	{
		var w = new StringWriter();
		Race();
		TestGame.Player().GetComponent<VehicleSetup>().controlType = CarControlType.AI;
		var seen = new System.Collections.Generic.HashSet<AudioSource>();
		var skid = TestGame.Find<SkidmarkGenerator>();
		int lastMarks = 0;
		for (int f = 0; f < 6000 && !RacePhase.finished; f++)
		{
			Host.Frame();
			foreach (var a in Host.Live<AudioSource>())
				if (a.isPlaying && a.clip != null && !a.loop && seen.Add(a))
					w.WriteLine($"{f} sound {a.clip.name} on {a.gameObject.name} at {a.transform.position}");
			if (skid.markCount != lastMarks && f % 10 == 0) { w.WriteLine($"{f} marks {skid.markCount}"); lastMarks = skid.markCount; }
			if (f % 100 == 0) w.WriteLine(f + "\n" + TestGame.Run("cars"));
			foreach (var an in Host.Live<Animation>())
				foreach (AnimationState st in an)
					if (st.enabled && st.name != "idle" && !st.name.StartsWith("lean") && !st.name.StartsWith("turn") && f % 5 == 0)
						w.WriteLine($"{f} anim {an.transform.root.name}/{an.name} {st.name} w {st.weight:0.00} t {st.normalizedTime:0.00}");
		}
		w.WriteLine(TestGame.Run("frames 5", "screen", "cars"));
		for (int f = 0; f < 400; f++)
		{
			Host.Frame();
			if (f % 20 == 0)
				foreach (var an in Host.Live<Animation>())
					foreach (AnimationState st in an)
						if (st.enabled)
							w.WriteLine($"end {f} anim {an.transform.root.name}/{an.name} {st.name} w {st.weight:0.00} t {st.normalizedTime:0.00}");
		}
		w.WriteLine(string.Join("\n", Host.log));
		File.WriteAllText("/tmp/w7/probe2.txt", w.ToString());
	}

	[Fact]
	public void Probe()
	{
		var w = new StringWriter();
		Race();
		TestGame.Run("axis Vertical 1");
		GameObject p = TestGame.Player();
		var ctl = p.GetComponent<VehicleControls>();
		var wheels = p.GetComponentsInChildren<WheelControl>();
		var water = TestGame.Find<WaterBob>();
		var skid = TestGame.Find<SkidmarkGenerator>();
		for (int f = 0; f < 400; f++)
		{
			Host.Frame();
			if (f % 5 != 0) continue;
			var wh = wheels[0];
			var dust = wh.terrainEffects.Select(e => e.GetComponentInChildren<ParticleEmitter>()).ToArray();
			w.WriteLine($"{f} pos {p.transform.position} v {p.rigidbody.velocity.magnitude:0.0} drag {p.rigidbody.drag:0.00} wl {water.waterLevel:0.00} g {wh.grounded} cp {wh.contactPoint} slip {string.Join(",", wheels.Select(x => x.slipping.ToString("0.00")))} splash {wh.waterSplashEffect.GetComponentInChildren<ParticleEmitter>().emit}/{wh.waterSplashEffect.GetComponentInChildren<ParticleEmitter>().maxEmission:0.0} dust {string.Join(",", dust.Select(d => d.emit + "/" + d.maxEmission.ToString("0.0")))} marks {skid.markCount} steer {ctl.steeringInput:0.00}");
		}
		w.WriteLine(string.Join("\n", Host.log));
		File.WriteAllText("/tmp/w7/probe.txt", w.ToString());
	}
}
