/*
 * Builds and spawns the race lineup. SetObject puts the chosen prefab first in a static list that
 * lasts beyond this instance, then fills up to maxNumberOfRacers with random unlocked prefabs
 * whose translated screen names are all different. Awake spawns the list 50 units apart along x,
 * the first car as player and the rest as AI. The tournament result scene, and the selection
 * screen when nothing is chosen, instead spawn every prefab as AI.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarSelection : MonoBehaviour
{
	public List<GameObject> carPrefabs;
	private static List<GameObject> selectedPrefabs = new List<GameObject>();
	
	private Vector3 spawnPos = Vector3.zero;
	
	public static int maxNumberOfRacers = 4;
	
	bool HasConflict(GameObject a, GameObject b)
	{
		CarInterface aInterface = a.GetComponent<CarInterface>();
		CarInterface bInterface = b.GetComponent<CarInterface>();
		
		// Compares translated display names, so two prefabs with different IDs that translate to
		// the same name still count as a conflict.
		return aInterface.screenName == bInterface.screenName;
	}

    public static void Clear()
    {
        selectedPrefabs.Clear();
    }

	//Ensures that the vehicle to be spawned has a unique screen name.
    private void RemoveConflicts(List<GameObject> remover, List<GameObject> conflictor)
	{
		List<GameObject> removeConflictingVehicle = new List<GameObject>();
		// Any entry in remover that matches any entry in conflictor is removed; removal runs after
		// the scan so the list is not changed while it is iterated.
		foreach (GameObject gr in remover)
		{
			foreach (GameObject gc in conflictor)
			{
				if (HasConflict(gr, gc))
				{
					removeConflictingVehicle.Add(gr);
				}
			}
		}
		
		foreach (GameObject gr in removeConflictingVehicle)
		{
			remover.Remove(gr);
		}
	}

	//Applies the default, cpu or player config to the vehicle.
	private void Configure(GameObject go, CarControlType type)
	{
		go.GetComponent<VehicleSetup>().ConfigureAs(type);
	}
	
	public void SetObject(VehicleIdentity id)
	{
		// Picks the first prefab with a matching ID; if none matches, the current selection is
		// left unchanged.
		for (int i = 0; i < carPrefabs.Count; i++)
		{
			if (carPrefabs[i].GetComponent<CarInterface>().vehicleID == id)
			{
				SetObject(carPrefabs[i]);
				break;
			}
		}
	}

	public void SetObject(GameObject prefab)
	{
		// Works on a copy, so carPrefabs itself is never shortened.
		List<GameObject> availablePrefabs = new List<GameObject>(carPrefabs);
		selectedPrefabs.Clear();
		selectedPrefabs.Add(prefab);
		RemoveLocked(availablePrefabs);
		// This also drops the chosen prefab from the pool, because it conflicts with itself.
		RemoveConflicts(availablePrefabs, selectedPrefabs);
		
		// Stops early when the pool runs out, so the lineup can hold fewer than maxNumberOfRacers
		// cars.
		while (availablePrefabs.Count > 0 && selectedPrefabs.Count < maxNumberOfRacers)
		{
			selectedPrefabs.Add(Utils.PickRandomAndRemove(availablePrefabs));
			RemoveConflicts(availablePrefabs, selectedPrefabs);
		}
	}

	private Vector3 GetNewSpawnPos()
	{
		// Each call moves 50 units further along x, so the first car spawns at x = 50.
		spawnPos += (Vector3.right * 50f);
		return spawnPos;
	}

	private void RemoveLocked(List<GameObject> gos)
	{
		List<GameObject> locked = new List<GameObject>();
		foreach (GameObject g in gos)
		{
			if (!Scores.AreLevelsFinished(g.GetComponent<CarInterface>().levelsFinishedToUnlock))
			{
				locked.Add(g);
			}
		}
		
		foreach (GameObject g in locked)
		{
			gos.Remove(g);
		}
	}
	
	//Instantiate vehicles and set their configs.
	void Awake () 
	{
		if (Application.loadedLevelName == "_TournamentResult")
		{
			foreach (GameObject go in carPrefabs)
			{
				GameObject newGo = (GameObject)Instantiate(go, GetNewSpawnPos(), Quaternion.identity);
				Configure(newGo, CarControlType.AI);
			}
		}
		else
		{
			// An empty selection means no choice was made. The selection screen shows every car;
			// other scenes fall back to the first prefab.
			if (selectedPrefabs.Count == 0)
			{
				if (Application.loadedLevelName == "_CarSelectionScreen")
				{
					foreach (GameObject go in carPrefabs)
					{
						GameObject newGo = (GameObject)Instantiate(go, GetNewSpawnPos(), Quaternion.identity);
						Configure(newGo, CarControlType.AI);
					}
				}
				else
				{
					SetObject(carPrefabs[0]);
				}
			}
			
			if (selectedPrefabs.Count > 0)
			{
				GameObject newGo = (GameObject)Instantiate(selectedPrefabs[0], GetNewSpawnPos(), Quaternion.identity);
				Configure(newGo, CarControlType.Player);
			
				for (int i = 1; i < selectedPrefabs.Count; i++)
				{
					newGo = (GameObject)Instantiate(selectedPrefabs[i], GetNewSpawnPos(), Quaternion.identity);
					Configure(newGo, CarControlType.AI);
				}
			}
		}
	}
}
