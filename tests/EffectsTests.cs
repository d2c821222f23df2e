/*
 * xUnit tests for the karts' sound, particle, mark, camera and animation effects, each starting a
 * race with TestGame.ToRace and then driving it through TestGame.Run commands, direct Host.Frame
 * calls and the helpers here. The helpers set karts down by writing their transform and rigidbody
 * directly, force a spin-out with a Slip message, or hand over an item and press Use. Steps within
 * a test build on each other, so the speed, place or item one step leaves is what the next step
 * checks. Private fields are read by reflection, and sounds, screen text and log lines are checked
 * as the strings the harness prints.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class EffectsTests
{
	/// <summary>
	/// Looks up a non-public instance field on the object's runtime type; a wrong name, or a
	/// private field declared on a base class, makes GetField return null so GetValue throws
	/// NullReferenceException, and a wrong T throws InvalidCastException.
	/// </summary>
	static T Field<T>(object o, string name)
	{
		return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
	}

	// Every line `sounds` printed, sampled every 10 frames.
	static List<string> Sounds(int samples)
	{
		// Each sample runs 10 frames and then the sounds command, keeping its lines in order, so
		// Sounds(60) spans 600 frames and a sound still listed across samples appears once per
		// sample.
		List<string> seen = new List<string>();
		for (int i = 0; i < samples; i++)
			seen.AddRange(TestGame.Run("frames 10", "sounds").Split('\n'));
		return seen;
	}

	static float Weight(Animation anim, string state)
	{
		// A disabled state counts as weight 0 even if its weight field still holds a value, so the
		// checks see only states that are actually blending.
		AnimationState s = anim[state];
		return s.enabled ? s.weight : 0f;
	}

	// Sets the player down in the infield driving at speed toward an AI kart at rest (not riding a rocket).
	static GameObject HitRacer(float speed)
	{
		GameObject p = TestGame.Player();
		// First throws InvalidOperationException if every Racer is kinematic; otherwise the choice
		// follows the order FindGameObjectsWithTag returns.
		GameObject other = GameObject.FindGameObjectsWithTag("Racer").First(r => !r.rigidbody.isKinematic);
		// Both karts face +x with 4 units between them and the other kart at rest, so the closing
		// speed is the player's own; at 20 a second and 0.02 s a frame that is 0.4 a frame, so the
		// gap closes within the 20 frames run.
		Place(p, new Vector3(0, 0.35f, 0), speed);
		Place(other, new Vector3(4, 0.35f, 0), 0);
		TestGame.Run("frames 20");
		return other;
	}

	// A kart set down on the ground heading west-east (+x) at a speed.
	static void Place(GameObject kart, Vector3 at, float speed)
	{
		kart.transform.position = at;
		kart.transform.rotation = Quaternion.LookRotation(Vector3.right);
		// Velocity is set along world +x, so a negative speed moves the kart backward unless the
		// caller turns it afterwards, as the ramp test does; angular velocity is cleared so an
		// earlier spin does not carry over.
		kart.rigidbody.velocity = Vector3.right * speed;
		kart.rigidbody.angularVelocity = Vector3.zero;
	}

	// The player spun out at speed (as a rocket rider's hit does): its wheels slip sideways.
	static void SpinOut()
	{
		TestGame.Player().SendMessage("Slip", 1000f);
	}

	static void GiveItem(int index)
	{
		// Sets the item straight into the inventory, skipping the pick-up roulette, then presses
		// Use; the index follows ItemListing's order, where 0 is the rocket and 2 the goo, as
		// ItemTests names them.
		TestGame.Player().GetComponent<Inventory>().currentItem = TestGame.Find<ItemListing>().items[index];
		TestGame.Run("key Use");
	}

	[Fact]
	public void EngineSkidSuspensionCrashAndHonkSound()
	{
		TestGame.ToRace();
		// The engine already loops at volume 0.30 and pitch 1.00 right after the race starts,
		// before any throttle.
		Assert.Contains("Sounds/engine volume 0.30 pitch 1.00 loop on Kart Red(Clone)", TestGame.Run("sounds"));
		// 120 frames of full throttle build speed; the jump and full right steer come before the
		// spin-out so the slide happens at speed.
		TestGame.Run("axis Vertical 1", "frames 120", "key Jump", "axis Horizontal 1");
		SpinOut();
		// Each AI kart that overtakes honks (its chance at a honk made certain here).
		foreach (GameObject racer in GameObject.FindGameObjectsWithTag("Racer"))
			racer.GetComponent<CarEffects>().chanceAtHonk = 1f;
		List<string> heard = Sounds(60);
		Assert.Contains(heard, l => l.StartsWith("Sounds/carskid") && l.EndsWith("Kart Red(Clone)"));
		Assert.Contains(heard, l => l.StartsWith("Sounds/suspension") && l.EndsWith("Kart Red(Clone)"));
		Assert.Contains(heard, l => l.StartsWith("Sounds/honk_buggy") && !l.EndsWith("Kart Red(Clone)"));
		VehicleControls controls = TestGame.Player().GetComponent<VehicleControls>();
		float pitch = Field<AudioSource>(TestGame.Player().GetComponent<CarEffects>(), "engineSoundSource").pitch;
		Assert.True(pitch > 1.1f);
		// Pitch follows 1 + motorSpeed / 60 within 0.05: a motorSpeed of 12 gives 1.2, and the
		// check above needs a motorSpeed over about 6.
		Assert.Equal(1f + controls.motorSpeed / 60f, pitch, 0.05f);
		// Driving, the jump and the spin-out alone play no crash sound; only the head-on hit at 20
		// that follows does.
		Assert.DoesNotContain(heard, l => l.StartsWith("Sounds/crash"));
		HitRacer(20);
		Assert.Contains("Sounds/crash", TestGame.Run("sounds"));
		Assert.DoesNotContain(Host.log, l => l.StartsWith("Error"));
	}

	[Fact]
	public void SkidMarksGooMarksSpeedStripesAndBoostFlames()
	{
		TestGame.ToRace();
		GameObject p = TestGame.Player();
		SkidmarkGenerator skids = TestGame.Find<SkidmarkGenerator>();
		TestGame.Run("axis Vertical 1", "frames 120", "axis Horizontal 1");
		SpinOut();
		TestGame.Run("frames 70");
		// The array is read once and kept, so the checks after OnGoo see newer marks only while
		// the generator keeps writing into this same array object.
		SkidmarkGenerator.Skidmark[] marks = Field<SkidmarkGenerator.Skidmark[]>(skids, "marks");
		Assert.True(skids.markCount > 0);
		// Marks made before any goo are half-transparent black.
		Assert.Equal(new Color(0, 0, 0, 0.5f), marks[0].color);
		p.SendMessage("OnGoo", Color.green);
		int before = skids.markCount;
		TestGame.Run("frames 10");
		Assert.True(skids.markCount > before);
		// The newest mark sits at markCount - 1 while the count is below the array's size; the
		// marks added after OnGoo take the goo's colour.
		Assert.Equal(Color.green, marks[skids.markCount - 1].color);

		CarEffects effects = p.GetComponent<CarEffects>();
		p.SendMessage("OnGameStart");
		Assert.DoesNotContain(Host.log, l => l.StartsWith("Error"));
		// Camera distance before the boost, the baseline for the pull-back of more than 1.3 times
		// checked after 40 frames of the rocket ride.
		float near = (Camera.main.transform.position - p.transform.position).magnitude;
		Assert.False(effects.speedEmitter.emit);
		GiveItem(0);
		TestGame.Run("frames 40");
		Assert.True(effects.speedEmitter.emit);
		Assert.True(effects.speedEmitter.GetComponent<ParticleRenderer>().enabled);
		Assert.Equal(1f, Camera.main.GetComponent<CameraFollowPlayer>().distanceFactor);
		Assert.True((Camera.main.transform.position - p.transform.position).magnitude > near * 1.3f);

		// The rocket ride is the boost: the flames burn through it and go out after it.
		ParticleEmitter flame = p.GetComponentInChildren<BoostFlame>().GetComponentInChildren<ParticleEmitter>();
		Assert.True(flame.emit);
		Assert.Equal(40f, flame.maxEmission, 0.01f);
		// 360 frames, 7.2 s at 0.02 s a frame, outlast the ride, so the engine's boost flag is off
		// and the flames stop.
		TestGame.Run("frames 360");
		Assert.False(p.GetComponent<Engine>().boost);
		Assert.False(flame.emit);
	}

	[Fact]
	public void WheelsSplashAndDragInThePoolAndRaiseTerrainDust()
	{
		TestGame.ToRace();
		GameObject p = TestGame.Player();
		WheelControl wheel = p.GetComponentInChildren<WheelControl>();
		ParticleEmitter splash = wheel.waterSplashEffect.GetComponentInChildren<ParticleEmitter>();
		ParticleEmitter[] dust = wheel.terrainEffects.Select(e => e.GetComponentInChildren<ParticleEmitter>()).ToArray();
		// After 100 frames of throttle from the grid the kart is still out of the pool, with the
		// road drag of 0.2.
		TestGame.Run("axis Vertical 1", "frames 100");
		Assert.False(splash.emit);
		Assert.Equal(0.2f, p.rigidbody.drag);
		// Speed about 10 of maxVelocity 10 near the start: nearly full strength, by the mix there.
		Assert.True(dust[0].emit && dust[1].emit);
		Assert.True(dust[0].maxEmission > 10f && dust[1].maxEmission > 10f);
		// The two terrain emitters share the dust: each is above 10 and together they make 40
		// within 2.
		Assert.Equal(40f, dust[0].maxEmission + dust[1].maxEmission, 2f);
		TestGame.Run("frames 80");
		// After 80 more frames the kart is between x 21 and 39, in the pool: the splash emits at a
		// rate between 10 and 39 and the drag rises above 0.5.
		Assert.InRange(p.transform.position.x, 21f, 39f);
		Assert.True(splash.emit);
		Assert.InRange(splash.maxEmission, 10f, 39f);
		Assert.True(p.rigidbody.drag > 0.5f);
		TestGame.Run("frames 80");
		// Past x 42 the kart has left the pool: the splash stops and the drag is back to exactly
		// 0.2.
		Assert.True(p.transform.position.x > 42f);
		Assert.False(splash.emit);
		Assert.Equal(0.2f, p.rigidbody.drag);
	}

	[Fact]
	public void KartAndDriversLeanStretchSquashCrashThrowAndCheer()
	{
		TestGame.ToRace();
		GameObject p = TestGame.Player();
		VehicleControls controls = p.GetComponent<VehicleControls>();
		DriverAnimation drivers = p.GetComponent<DriverAnimation>();
		TestGame.Run("axis Vertical 1", "axis Horizontal 1", "frames 30");
		// Full right steer leans the kart body with leanLeft, while the driver plays turn right
		// and turn left stays off.
		Assert.True(Weight(controls.carAnimation, "leanLeft") > 0.5f);
		Assert.True(Weight(drivers.driver, "turn right") > 0.5f);
		Assert.Equal(0f, Weight(drivers.driver, "turn left"));
		TestGame.Run("axis Horizontal 0");
		// Steering is released and the kart is reset to a straight run at 10; after 30 frames on
		// the ground it jumps, and 20 frames later stretchOut plays.
		Place(p, new Vector3(0, 0.35f, 0), 10);
		TestGame.Run("frames 30", "key Jump", "frames 20");
		Assert.True(controls.carAnimation.IsPlaying("stretchOut"));
		bool squashed = false;
		// Waits up to 120 frames for the landing's compress animation, checking after every frame
		// so the exact landing frame need not be known.
		for (int i = 0; i < 120 && !squashed; i++)
		{
			Host.Frame();
			squashed = controls.carAnimation.IsPlaying("compress");
		}
		Assert.True(squashed);

		// At 20 both karts crash: the player's driver and the struck kart's first co-driver play
		// crash.
		GameObject other = HitRacer(20);
		Assert.True(drivers.driver.IsPlaying("crash"));
		Assert.True(other.GetComponent<DriverAnimation>().coDrivers[0].IsPlaying("crash"));
		// Item 2 is the goo; its throw is played by the first co-driver, not by the driver.
		GiveItem(2);
		Assert.True(drivers.coDrivers[0].IsPlaying("throw"));
		Assert.False(drivers.driver.IsPlaying("throw"));

		// With the player handed to the AI the race can finish without input; up to 8000 frames
		// (160 s at 0.02 s) run until RacePhase.finished, then 5 more before the animations are
		// checked.
		p.GetComponent<VehicleSetup>().controlType = CarControlType.AI;
		for (int i = 0; i < 8000 && !RacePhase.finished; i++)
			Host.Frame();
		TestGame.Run("frames 5");
		Assert.True(RacePhase.finished);
		foreach (DriverAnimation d in Host.Live<DriverAnimation>())
			Assert.True(d.driver.IsPlaying(d.GetComponent<RacePosition>().currentRank == 1 ? "win" : "lose"));
	}

	[Fact]
	public void LeavingTheRampSqueaksAndBoostsThenBoostsAgainOnLanding()
	{
		TestGame.ToRace();
		GameObject p = TestGame.Player();
		RacePosition position = p.GetComponent<RacePosition>();
		// Set down at x 20, z 41 with velocity -15 along x and then turned to face -x, so it
		// drives forward at 15 toward the ramp.
		Place(p, new Vector3(20, 0.35f, 41), -15);
		p.transform.rotation = Quaternion.LookRotation(Vector3.left);
		TestGame.Run("axis Vertical 1");
		float last = p.rigidbody.velocity.magnitude;
		List<string> boosts = new List<string>();
		for (int i = 0; i < 150; i++)
		{
			Host.Frame();
			float v = p.rigidbody.velocity.magnitude;
			// A frame whose speed beats the previous one by more than 10% counts as a boost and is
			// logged with its ratio to one decimal, whether the kart is mostly grounded and
			// whether the sounds list holds the ramp squeak; exactly two 1.2 boosts are expected,
			// the first in the air and the second on landing.
			if (v > last * 1.1f)
				boosts.Add((v / last).ToString("0.0") + (position.mostlyGrounded ? " landed " : " airborne ") + TestGame.Run("sounds").Contains("Sounds/rampsqueek volume 0.80 pitch 1.00 on Kart Red(Clone)"));
			last = v;
		}
		Assert.Equal(new[] { "1.2 airborne True", "1.2 landed True" }, boosts);
	}

	[Fact]
	public void CentreOfMassSitsAtItsMarker()
	{
		TestGame.ToRace();
		GameObject p = TestGame.Player();
		Transform marker = p.GetComponentInChildren<CenterOfMass>().transform;
		// Both checks use Vector3's == operator, which passes when the squared difference is below
		// about 1e-10, so small float error from the transform math is allowed where Equals would
		// need exact components.
		Assert.True(p.rigidbody.centerOfMass == new Vector3(0, 0.1f, 0));
		Assert.True(marker.position == p.transform.TransformPoint(p.rigidbody.centerOfMass));
	}

	[Fact]
	public void TerrainDustScalesWithSpeedAndItsShareOfTheMix()
	{
		TestGame.ToRace();
		TerrainInformation terrain = TestGame.Find<TerrainInformation>();
		// Both (-100, -100) and (-500, -300) give the same 0.1 and 0.9 mix, and (100, 100) the
		// reverse; (-50, 0) lies between, with 0.4 for the first texture.
		Assert.Equal(new[] { 0.1f, 0.9f }, terrain.TerrainCoordinate(new Vector3(-100, 0, -100)));
		Assert.Equal(new[] { 0.1f, 0.9f }, terrain.TerrainCoordinate(new Vector3(-500, 0, -300)));
		Assert.Equal(new[] { 0.9f, 0.1f }, terrain.TerrainCoordinate(new Vector3(100, 0, 100)));
		float[] middle = terrain.TerrainCoordinate(new Vector3(-50, 0, 0));
		Assert.Equal(0.4f, middle[0], 0.001f);
		// Sand is the second texture, index 1, and no texture is rock, so rock's list is empty.
		Assert.Equal(new[] { 1 }, terrain.GetIndices(TerrainType.sand));
		Assert.Empty(terrain.GetIndices(TerrainType.rock));

		WheelControl wheel = TestGame.Player().GetComponentInChildren<WheelControl>();
		WheelTerrainEffect grass = wheel.terrainEffects[0], sand = wheel.terrainEffects[1];
		ParticleEmitter grassDust = grass.GetComponentInChildren<ParticleEmitter>(), sandDust = sand.GetComponentInChildren<ParticleEmitter>();
		// 5 of maxVelocity 10 on 0.8 grass: 0.4 of the emitter's 20..40.
		grass.SetEffectData(new[] { 0.8f, 0.2f }, new Vector3(5, 0, 0));
		Assert.True(grassDust.emit);
		Assert.Equal(8f, grassDust.minEmission, 0.001f);
		Assert.Equal(16f, grassDust.maxEmission, 0.001f);
		// Above maxVelocity the speed part stays full.
		sand.SetEffectData(new[] { 0.8f, 0.2f }, new Vector3(0, 0, 30));
		// At 30 along z the speed part stays 1, and the sand emitter takes the 0.2 sand share: 1 ×
		// 0.2 × 40 = 8.
		Assert.Equal(8f, sandDust.maxEmission, 0.001f);
		// Too little speed or too little share stops emission: 1.5 of 10 on 0.8 grass gives 0.12
		// of full and 5 of 10 on 0.04 grass gives 0.02, both off, while 0.4 above was on.
		grass.SetEffectData(new[] { 0.8f, 0.2f }, new Vector3(1.5f, 0, 0));
		Assert.False(grassDust.emit);
		grass.SetEffectData(new[] { 0.04f, 0.96f }, new Vector3(5, 0, 0));
		Assert.False(grassDust.emit);
	}

	[Fact]
	public void SkidPointsJoinIntoStreaksPerWheelAndFrameAndTheOldestGiveWay()
	{
		TestGame.ToRace();
		WheelControl[] wheels = TestGame.Player().GetComponentsInChildren<WheelControl>();
		SkidmarkGenerator marks = new GameObject("Marks").AddComponent<SkidmarkGenerator>();
		Color c = Color.red;
		// A wheel's first point only starts a streak and one 0.05 away adds no mark; the point at
		// x 1 makes the first mark, from 0 to 1.
		marks.AddSkidmarkPoint(wheels[0], c, Vector3.zero, Vector3.right, Vector3.up, 0.3f);
		marks.AddSkidmarkPoint(wheels[0], c, new Vector3(0.05f, 0, 0), Vector3.right, Vector3.up, 0.3f);
		Assert.Equal(0, marks.markCount);
		marks.AddSkidmarkPoint(wheels[0], c, new Vector3(1, 0, 0), Vector3.right, Vector3.up, 0.3f);
		Assert.Equal(1, marks.markCount);
		SkidmarkGenerator.Skidmark[] all = Field<SkidmarkGenerator.Skidmark[]>(marks, "marks");
		SkidmarkGenerator.Skidmark m = all[0];
		// Width 0.3 puts the edges 0.15 either side along z, and the mark is lifted 0.02 above its
		// points.
		Assert.True(m.startLeft == new Vector3(0, 0.02f, -0.15f));
		Assert.True(m.endRight == new Vector3(1, 0.02f, 0.15f));
		Assert.Equal(c, m.color);
		// Another wheel's first point starts its own streak without a mark.
		marks.AddSkidmarkPoint(wheels[1], c, new Vector3(5, 0, 0), Vector3.right, Vector3.up, 0.3f);
		Assert.Equal(1, marks.markCount);
		// A point one frame later still joins wheel 0's streak; after a two-frame gap the point at
		// x 3 starts a new streak and adds no mark.
		TestGame.Run("frames 1");
		marks.AddSkidmarkPoint(wheels[0], c, new Vector3(2, 0, 0), Vector3.right, Vector3.up, 0.3f);
		Assert.Equal(2, marks.markCount);
		TestGame.Run("frames 2");
		marks.AddSkidmarkPoint(wheels[0], c, new Vector3(3, 0, 0), Vector3.right, Vector3.up, 0.3f);
		Assert.Equal(2, marks.markCount);
		// 1100 more points 0.2 apart fill the array: the count stops at maxMarks and slot 0 now
		// holds a mark past x 3, so the oldest marks are overwritten first.
		for (int i = 0; i < 1100; i++)
			marks.AddSkidmarkPoint(wheels[0], c, new Vector3(3 + i * 0.2f, 0, 0), Vector3.right, Vector3.up, 0.3f);
		Assert.Equal(marks.maxMarks, marks.markCount);
		Assert.True(all[0].startLeft.x > 3f);
	}

	[Fact]
	public void SoftHitsAndHardLandingsOnTheRoadMakeNoCrash()
	{
		TestGame.ToRace();
		GameObject p = TestGame.Player();
		// At 10 the hit is soft: no crash sound or animation, where HitRacer(20) in the other
		// tests does crash.
		HitRacer(10);
		Assert.DoesNotContain("Sounds/crash", TestGame.Run("sounds"));
		Assert.False(p.GetComponent<DriverAnimation>().driver.IsPlaying("crash"));
		// Dropped from 3 up at 20 downward at x 0, z 20, the kart is below 1 within 20 frames and
		// lands without a crash.
		p.transform.position = new Vector3(0, 3, 20);
		p.rigidbody.velocity = new Vector3(0, -20, 0);
		TestGame.Run("frames 20");
		Assert.True(p.transform.position.y < 1f);
		Assert.DoesNotContain("Sounds/crash", TestGame.Run("sounds"));
		Assert.False(p.GetComponent<DriverAnimation>().driver.IsPlaying("crash"));
	}
}
