using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class Issue5ItemTests
{
	static void Log(string s) { File.AppendAllText("/tmp/art5/log.txt", s + "\n"); }

	static void Race()
	{
		TestGame.Boot();
		TestGame.Run("frames 100", "click STARTBUTTON", "frames 60", "click PLAY", "frames 60", "click PLAY", "frames 120");
		for (int i = 0; i < 1000 && !RacePhase.inProgress; i++)
			Host.Frame();
		Assert.True(RacePhase.inProgress);
	}

	static Inventory Give(GameObject car, int item)
	{
		ItemListing listing = TestGame.Find<ItemListing>();
		var all = listing.items;
		listing.items = new System.Collections.Generic.List<Item> { all[item] };
		Inventory inv = car.GetComponent<Inventory>();
		car.SendMessage("OnTriggerEnter", GameObject.FindWithTag("ItemPickup").collider);
		Host.Frames(80);
		listing.items = all;
		return inv;
	}

	static GameObject Car(string name) { return GameObject.FindGameObjectsWithTag("Racer").First(g => g.name.Contains(name)); }

	[Fact]
	public void Explore()
	{
		Race();
		GameObject p = TestGame.Player();
		Inventory inv = Give(p, 0);
		Log("item " + inv.currentItem.icon.name);
		GameObject blue = Car("Blue");
		blue.transform.position = p.transform.position + p.transform.forward * 12;
		blue.transform.rotation = p.transform.rotation;
		Log(TestGame.Run("cars", "key Use"));
		for (int i = 0; i < 60; i++)
		{
			Host.Frame();
			Log(i + " p " + p.transform.position + " blue " + blue.transform.position + " av " + blue.rigidbody.angularVelocity);
		}
		Log(TestGame.Run("screen", "cars", "sounds"));
		Log(string.Join("\n", Host.log));
	}
}
