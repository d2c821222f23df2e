using UnityEngine;
using System.Collections;

/// <summary>
/// The item a car holds: picked up at item pick-ups (tag "ItemPickup") and used by its driver.
/// </summary>
public class Inventory : MonoBehaviour
{
	// Not serialized, so it stays null until something is picked up.
	[System.NonSerialized]
	public Item currentItem;
	// Set while riding the rocket; no pick-ups then.
	public bool blockPickup = false;
	// True for exactly one frame when the pick-up roulette ends.
	public bool toggleEnded = false;
	public bool isToggling = false;

	public float toggleTime = 1.5f;
	public float toggleInterval = 0.1f;

	private CarInterface carInterface;
	private RacePosition racePosition;

	/// <summary>
	/// The held item's controller on its prefab; null when nothing is held.
	/// </summary>
	public ItemController currentController
	{
		get
		{
			if (currentItem == null || isToggling)
			{
				return null;
			}
			return currentItem.spawnedObjectPrefab.GetComponent<ItemController>();
		}
	}

	void Awake()
	{
		carInterface = GetComponent<CarInterface>();
		racePosition = GetComponent<RacePosition>();
	}

	void OnTriggerEnter(Collider c)
	{
		if (!c.CompareTag("ItemPickup") || blockPickup || isToggling || currentItem != null)
		{
			return;
		}
		StartCoroutine("Toggle");
	}

	/// <summary>
	/// The roulette: random items flick by, then the listing draws the real one.
	/// </summary>
	IEnumerator Toggle()
	{
		isToggling = true;
		ItemListing listing = (ItemListing)FindObjectOfType(typeof(ItemListing));
		Timer t = new Timer(toggleTime);

		while (t)
		{
			currentItem = Utils.PickRandom(listing.items);
			yield return new WaitForSeconds(toggleInterval);
		}

		currentItem = listing.PickRandom(carInterface.vehicleID, racePosition);
		isToggling = false;
		toggleEnded = true;

		if (currentController != null)
		{
			currentController.OnPickedUp();
		}

		// Every Update of the next frame sees the flag, then it drops.
		yield return null;
		toggleEnded = false;
	}

	/// <summary>
	/// Spawns the held item's prefab and activates it. The prefab's own position and rotation are
	/// its offset from the car (e.g. ahead for a missile, beside for goo, zero for the rocket).
	/// </summary>
	public void Use()
	{
		if (isToggling || currentItem == null)
		{
			return;
		}

		Item item = currentItem;
		currentItem = null;

		Transform prefab = item.spawnedObjectPrefab.transform;
		GameObject o = (GameObject)Object.Instantiate(item.spawnedObjectPrefab,
			transform.TransformPoint(prefab.position),
			transform.rotation * prefab.rotation);

		ItemController controller = o.GetComponent<ItemController>();
		controller.owner = gameObject;
		controller.Activate(gameObject);
		gameObject.SendMessage("OnItemUse", item.type, SendMessageOptions.DontRequireReceiver);
	}
}
