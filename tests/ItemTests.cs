using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ItemTests
{
	const int Rocket = 0, Missile = 1, Goo = 2;

	static ItemListing Listing() { return TestGame.Find<ItemListing>(); }

	static GameObject Car(string colour) { return GameObject.Find("Kart " + colour + "(Clone)"); }

	// Sets a car down on the road facing +x (the first straight), at rest.
	static void Put(GameObject car, float x, float z)
	{
		car.transform.position = new Vector3(x, 0.3f, z);
		car.transform.rotation = Quaternion.LookRotation(Vector3.right);
		car.rigidbody.velocity = car.rigidbody.angularVelocity = Vector3.zero;
	}

	// The Inventory's own pick-up path (a pick-up trigger entered), with the listing narrowed to one item.
	static Inventory Give(GameObject car, int item)
	{
		ItemListing listing = Listing();
		List<Item> all = listing.items;
		listing.items = new List<Item> { all[item] };
		car.SendMessage("OnTriggerEnter", GameObject.FindWithTag("ItemPickup").collider);
		Host.Frames(80);
		listing.items = all;
		Inventory inv = car.GetComponent<Inventory>();
		Assert.Same(all[item], inv.currentItem);
		return inv;
	}

	// Frames until the condition holds (at most max); -1 if it never did.
	static int Until(Func<bool> done, int max)
	{
		for (int i = 0; i < max; i++, Host.Frame())
			if (done())
				return i;
		return -1;
	}

	static bool Spinning(GameObject car) { return Mathf.Abs(car.rigidbody.angularVelocity.y) > 3f; }

	[Fact]
	public void DrivingThroughAPickUpDrawsAnItemAndTheIconFadesInAndGlows()
	{
		TestGame.ToRace();
		GameObject player = TestGame.Player();
		Inventory inv = player.GetComponent<Inventory>();
		HUD hud = TestGame.Find<HUD>();
		player.transform.position = GameObject.FindWithTag("ItemPickup").transform.position;
		TestGame.Run("frames 10");
		Assert.True(inv.isToggling);
		// The roulette's items flick by while the icon fades in.
		Assert.Matches("icon Item \\[Textures/item_\\w+\\] frame 0 alpha 0\\.[1-9]", TestGame.Screen());
		Assert.True(Until(() => inv.toggleEnded, 100) > 0);
		Assert.Contains(inv.currentItem, Listing().items);
		// The glow: the icon grows under a pushed glow material, then both go back.
		TestGame.Run("frames 8");
		Assert.True(hud.itemIcon.scale > 1.2f);
		Assert.Equal(2, hud.itemIcon.renderer.sharedMaterials.Length);
		TestGame.Run("frames 30");
		Assert.True(hud.itemIcon.scale < 1.1f);
		Assert.Single(hud.itemIcon.renderer.sharedMaterials);
		Assert.Contains("icon Item [" + inv.currentItem.icon.name + "] frame 0 alpha 1.00", TestGame.Screen());
		Assert.DoesNotContain(Host.log, l => l.StartsWith("Error"));
	}

	[Fact]
	public void PickRandomKeepsToTheDistanceTheIdentityAndTheOddsOfTheRank()
	{
		TestGame.ToRace();
		TestGame.Run("frames 100");
		RacePosition[] cars = Host.Live<RacePosition>().OrderBy(r => r.currentRank).ToArray();
		VehicleIdentity id = cars[1].GetComponent<CarInterface>().vehicleID;
		Item near = new Item { oddsPerRank = new List<float> { 1f, 0f, 0f } };
		Item far = new Item { minimumDistanceToNextRacer = 1000f, oddsPerRank = new List<float> { 0f, 1f, 0f } };
		Item late = new Item { minimumDistanceToNextRacer = 1000f, oddsPerRank = new List<float> { 0f, 0f, 1f } };
		Item other = new Item { minimumDistanceToNextRacer = 1000f, canBeUsedBy = id == VehicleIdentity.Red ? VehicleIdentity.Blue : VehicleIdentity.Red };
		ItemListing listing = Listing();
		listing.items = new List<Item> { near, far, late };
		// By each rank's odds; the leader has no one ahead (distance 0), ranks past the list take its last.
		for (int rank = 0; rank < 4; rank++)
			Assert.Same(listing.items[Math.Min(rank, 2)], listing.PickRandom(cars[rank].GetComponent<CarInterface>().vehicleID, cars[rank]));
		// Behind, an item is offered only while the next racer is no farther than its distance, and to its car.
		listing.items = new List<Item> { near };
		Assert.Null(listing.PickRandom(id, cars[1]));
		listing.items = new List<Item> { other };
		Assert.Null(listing.PickRandom(id, cars[1]));
	}

	[Fact]
	public void NoPickUpWhileHoldingOrRidingTheRocketAndNoUseWithoutAnItem()
	{
		TestGame.ToRace();
		GameObject player = TestGame.Player();
		Inventory inv = player.GetComponent<Inventory>();
		Collider box = GameObject.FindWithTag("ItemPickup").collider;
		inv.Use();
		TestGame.Run("key Use");
		Assert.Empty(Host.Live<ItemController>());
		Item held = Give(player, Rocket).currentItem;
		player.SendMessage("OnTriggerEnter", box);
		Assert.False(inv.isToggling);
		Assert.Same(held, inv.currentItem);
		TestGame.Run("key Use", "frames 5");
		Assert.Null(inv.currentItem);
		player.SendMessage("OnTriggerEnter", box);
		Assert.False(inv.isToggling);
	}

	[Fact]
	public void RocketFliesTheCourseSpinsTheRacerItHitsAndLandsForward()
	{
		TestGame.ToRace();
		GameObject player = TestGame.Player(), blue = Car("Blue");
		Inventory inv = Give(player, Rocket);
		Put(blue, 30, -40.6f);
		TestGame.Run("key Use", "frames 30");
		Assert.True(player.rigidbody.isKinematic);
		Assert.True(inv.blockPickup);
		Assert.Null(inv.currentItem);
		Assert.InRange(player.transform.position.y, 0.5f, 1f);
		Assert.InRange(player.transform.position.z, -41f, -39f);
		Assert.True(Until(() => Spinning(blue), 60) >= 0);
		TestGame.Run("frames 2");
		Assert.Contains("Sounds/smirkspongebob volume 1.00 pitch 1.00 on Kart Red(Clone)", TestGame.Run("sounds"));
		Assert.Contains("label \"Eat my dust!\"", TestGame.Run("frames 20", "screen"));
		// Seven seconds on: back on the wheels, moving forward at the base speed.
		TestGame.Run("frames 300");
		Assert.False(player.rigidbody.isKinematic);
		Assert.False(inv.blockPickup);
		Assert.True(Vector3.Dot(player.rigidbody.velocity, player.transform.forward) > 20f);
		TestGame.Run("frames 60");
		Assert.Empty(Host.Live<Bullet>());
		Assert.Empty(Host.Live<RocketAppear>());

		// An AI kart's ride from the east side glides onto the course (no jump in its first frames)
		// and passes every waypoint on the way: back on the start straight, its next is Waypoint 1.
		// Blue has driven on since its spin and may hold an item picked up on the way.
		blue.GetComponent<Inventory>().currentItem = null;
		Inventory blueInv = Give(blue, Rocket);
		RacePosition rp = blue.GetComponent<RacePosition>();
		Put(blue, 81, 14);
		blue.transform.rotation = Quaternion.LookRotation(Vector3.forward);
		rp.previousWaypoint = GameObject.Find("Waypoint 2").GetComponent<Waypoint>();
		rp.currentWaypoint = rp.previousWaypoint.next;
		blueInv.Use();
		for (int i = 0; i < 20; i++)
		{
			Vector3 at = blue.transform.position;
			Host.Frame();
			Assert.InRange((blue.transform.position - at).magnitude, 0f, 2f);
		}
		TestGame.Run("frames 280");
		Assert.InRange(blue.transform.position.x, 10f, 50f);
		Assert.Equal("Waypoint 1", rp.currentWaypoint.name);
	}

	[Fact]
	public void MissileHomesOnTheRacerAheadAndTheBlastSpinsAndToastsIt()
	{
		TestGame.ToRace();
		GameObject player = TestGame.Player(), blue = Car("Blue");
		Give(player, Missile);
		Put(blue, 28, -40);
		TestGame.Run("key Use", "frames 1");
		Assert.Contains("Sounds/rocketeject", TestGame.Run("sounds"));
		// Its own missile behind it gives the player no warning.
		player.transform.rotation = Quaternion.LookRotation(Vector3.left);
		TestGame.Run("frames 1");
		Assert.Equal(0f, TestGame.Find<HUD>().warningIndicator.alpha);
		// Frames of several physics steps each: the missile is near its target in more than one.
		Time.fixedDeltaTime = 0.005f;
		Assert.True(Until(() => Spinning(blue), 100) >= 0);
		Time.fixedDeltaTime = 0.02f;
		Assert.Empty(Host.Live<Missile>());
		Assert.Single(Host.Live<ParticleEmitter>(), e => e.name == "Explosion(Clone)");
		Assert.Contains(blue.GetComponentInChildren<ToastEffect>().emitters, e => e.emit);
		TestGame.Run("frames 20");
		Assert.Contains("Sounds/rocketexplode", TestGame.Run("sounds"));
		Assert.Contains("label \"Direct hit!\"", TestGame.Screen());
	}

	[Fact]
	public void MissileWithNothingAheadFollowsTheCourseTillItsTimeout()
	{
		TestGame.ToRace();
		Give(TestGame.Player(), Missile);
		foreach (GameObject racer in GameObject.FindGameObjectsWithTag("Racer"))
			Put(racer, -70, 0);
		TestGame.Run("key Use", "frames 245");
		Transform missile = Host.Live<Missile>().Single().transform;
		Assert.InRange(missile.position.x, -60f, 60f);
		Assert.InRange(missile.position.z, 35f, 45f);
		TestGame.Run("frames 10");
		Assert.Empty(Host.Live<Missile>());
	}

	[Fact]
	public void MissileBehindThePlayerShowsTheWarningAndBeepsFasterAsItCloses()
	{
		TestGame.ToRace();
		GameObject player = TestGame.Player(), blue = Car("Blue");
		HUD hud = TestGame.Find<HUD>();
		Inventory inv = Give(blue, Missile);
		Put(Car("Green"), -60, 60);
		Put(Car("Yellow"), -40, 60);
		Put(blue, -95, -40);
		Put(player, 30, -40);
		TestGame.Run("frames 2");
		inv.Use();
		List<int> beeps = new List<int>();
		HashSet<AudioSource> heard = new HashSet<AudioSource>();
		int frame = 0;
		Until(() =>
		{
			GameObject m = GameObject.FindWithTag("Missile");
			float d = m == null ? 0f : Vector3.Distance(m.transform.position, player.transform.position);
			// Shown only within 100 of the player.
			if (m != null)
				Assert.Equal(d < 100f ? 1f : 0f, hud.warningIndicator.alpha);
			foreach (AudioSource a in Host.Live<AudioSource>())
				if (a.isPlaying && a.clip.name.EndsWith("rocketwarning") && heard.Add(a))
					beeps.Add(frame);
			frame++;
			return m == null;
		}, 300);
		TestGame.Run("frames 1");
		Assert.Equal(0f, hud.warningIndicator.alpha);
		Assert.True(beeps.Count >= 3);
		Assert.True(beeps[2] - beeps[1] < beeps[1] - beeps[0]);
		// The missile homed on the player: it spins, the AI shooter smirks with no popup.
		Assert.True(Spinning(player));
		Assert.Contains("Sounds/smirkspongebob volume 1.00 pitch 1.00 on Kart Blue(Clone)", TestGame.Run("sounds"));
		Assert.DoesNotContain("label", TestGame.Screen());
	}

	[Fact]
	public void GooLandsBesideSpinsARacerOnceLeavesGooSkidsAndMelts()
	{
		TestGame.ToRace();
		GameObject player = TestGame.Player(), blue = Car("Blue");
		Give(player, Goo);
		Put(blue, 40, -60);
		Put(Car("Green"), 40, -70);
		Put(Car("Yellow"), 40, -80);
		TestGame.Run("key Use", "frames 20");
		Goo goo = Host.Live<Goo>().Single();
		Assert.True(Vector3.Dot(goo.transform.position - player.transform.position, player.transform.right) > 1f);
		Assert.Equal(player, goo.owner);
		// Out and back in: the owner slips in its own goo, with no smirk.
		Put(player, -30, -40);
		TestGame.Run("frames 1");
		Put(player, goo.transform.position.x, goo.transform.position.z);
		Assert.True(Until(() => Spinning(player), 20) >= 0);
		Assert.Empty(Host.Live<Popup>());
		Put(player, -30, -40);
		Put(blue, goo.transform.position.x, goo.transform.position.z);
		Assert.True(Until(() => Spinning(blue), 20) >= 0);
		// Once per entry: still in the goo when the spin ends, no second one.
		TestGame.Run("frames 105");
		Assert.True(blue.GetComponent<VehicleControls>().tractionActive);
		Assert.Contains("label \"Gotcha, slimy!\"", TestGame.Screen());
		SkidmarkGenerator skids = TestGame.Find<SkidmarkGenerator>();
		var marks = (SkidmarkGenerator.Skidmark[])typeof(SkidmarkGenerator).GetField("marks", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(skids);
		Assert.Contains(marks, m => m.color == goo.skidColor);
		TestGame.Run("frames 1100");
		Assert.Single(Host.Live<Goo>());
		TestGame.Run("frames 80");
		Assert.Empty(Host.Live<Goo>());
	}

	[Fact]
	public void AiKartUsesItsItemOnceTheConditionHolds()
	{
		TestGame.ToRace();
		GameObject blue = Car("Blue"), player = TestGame.Player();
		Put(blue, 20, -40);
		Inventory inv = Give(blue, Missile);
		// Everyone else is behind: the missile is held past the longest wait.
		TestGame.Run("frames 250");
		Assert.NotNull(inv.currentItem);
		player.transform.position = blue.transform.position + blue.transform.forward * 30;
		Assert.True(Until(() => inv.currentItem == null, 10) >= 0);
		Assert.Equal(blue, Host.Live<Missile>().Single().owner);
	}

	[Fact]
	public void AiConditionsOfTheRocketTheMissileAndTheGoo()
	{
		TestGame.ToRace();
		GameObject blue = Car("Blue"), player = TestGame.Player();
		RacePosition rp = blue.GetComponent<RacePosition>();
		List<Item> items = Listing().items;
		ItemController rocket = items[Rocket].spawnedObjectPrefab.GetComponent<ItemController>();
		ItemController missile = items[Missile].spawnedObjectPrefab.GetComponent<ItemController>();
		ItemController goo = items[Goo].spawnedObjectPrefab.GetComponent<ItemController>();
		Put(Car("Green"), -60, 60);
		Put(Car("Yellow"), -40, 60);
		Put(blue, 0, -40);
		Put(player, 15, -40);
		Assert.False(missile.AICondition(rp));
		Put(player, 30, -40);
		Assert.True(missile.AICondition(rp));
		Put(player, 10, -12.5f);
		Assert.False(missile.AICondition(rp));
		Put(player, -10, -40);
		player.rigidbody.velocity = Vector3.right * 10;
		Assert.True(goo.AICondition(rp));
		player.rigidbody.velocity = Vector3.left * 10;
		Assert.False(goo.AICondition(rp));
		Put(player, -3, -40);
		player.rigidbody.velocity = Vector3.right * 10;
		Assert.False(goo.AICondition(rp));
		TestGame.Run("frames 10");
		Assert.True(rocket.AICondition(rp));
		blue.transform.position += Vector3.up * 20;
		TestGame.Run("frames 2");
		Assert.False(rocket.AICondition(rp));
	}

	[Fact]
	public void SlipSpinsOnceAtATimeAndNotAboveHalfARubberBand()
	{
		TestGame.ToRace();
		GameObject blue = Car("Blue");
		VehicleControls vc = blue.GetComponent<VehicleControls>();
		float drag = blue.rigidbody.angularDrag;
		blue.SendMessage("MissileHit", 10000f);
		TestGame.Run("frames 50");
		Assert.True(Spinning(blue));
		Assert.False(vc.tractionActive);
		blue.SendMessage("MissileHit", 10000f);
		// The second hit was dropped: the first spin ends on time.
		TestGame.Run("frames 55");
		Assert.True(vc.tractionActive);
		Assert.Equal(drag, blue.rigidbody.angularDrag);
		vc.rubberBandFactor = 0.6f;
		blue.SendMessage("MissileHit", 10000f);
		Assert.True(vc.tractionActive);
		Assert.Equal(drag, blue.rigidbody.angularDrag);
		vc.rubberBandFactor = 0.5f;
		blue.SendMessage("MissileHit", 10000f);
		Assert.False(vc.tractionActive);
	}

	[Fact]
	public void SmirkPlaysItsSoundAndPopsUpItsTextForThePlayerOnly()
	{
		TestGame.ToRace();
		GameObject player = TestGame.Player();
		Car("Blue").SendMessage("Smirk", SmirkType.goo);
		TestGame.Run("frames 2");
		Assert.Contains("on Kart Blue(Clone)", TestGame.Run("sounds"));
		Assert.Empty(Host.Live<Popup>());
		player.SendMessage("Smirk", SmirkType.missile);
		Popup popup = Host.Live<Popup>().Single();
		Assert.Equal("Direct hit!", popup.text);
		TestGame.Run("frames 2");
		Assert.True(popup.bounce.y > 100f);
		// A second smirk while the sound plays is not popped up.
		player.SendMessage("Smirk", SmirkType.speed);
		Assert.Single(Host.Live<Popup>());
		TestGame.Run("frames 30");
		Assert.Equal(0f, popup.bounce.y);
		Assert.Contains("label \"Direct hit!\"", TestGame.Screen());
		TestGame.Run("frames 100");
		Assert.True(popup.bounce.y > 0f);
		TestGame.Run("frames 20");
		Assert.Empty(Host.Live<Popup>());
		Assert.DoesNotContain("Direct hit!", TestGame.Screen());
	}
}
