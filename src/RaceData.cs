/*
 * Per-vehicle race state: its object, display data, lap times and last pass time. It comes with a
 * comparer that orders vehicles by race position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RaceData
{
	public GameObject vehicle;
	public Texture2D icon;
	public VehicleIdentity id;
	public string name = "Kees";
	public float lastPass = -1;
	public List<float> lapTimes = new List<float>();
	public bool finished;
	
	public RaceData(GameObject go, string n, Texture2D ic)
	{
		name = n;
		vehicle = go;
		icon = ic;
		// The vehicle object must carry a CarInterface, whose vehicleID becomes this entry's id.
		id = go.GetComponent<CarInterface>().vehicleID;
	}
}

public class RaceDataSorter : IComparer<RaceData>
{
    /// <summary>
    /// Finished vehicles come first, then those with more recorded laps. Among equal lap counts,
    /// the earlier lastPass leads: with 3 laps each, a pass at 40.0 beats one at 41.5.
    /// </summary>
    public int Compare(RaceData lhs, RaceData rhs)
    {
    	if (lhs.finished != rhs.finished) {
    		return lhs.finished ? -1 : 1;
    	}
       	if (lhs.lapTimes.Count != rhs.lapTimes.Count) {
        	return rhs.lapTimes.Count.CompareTo(lhs.lapTimes.Count);
        }
    	return lhs.lastPass.CompareTo(rhs.lastPass);
    }
}
