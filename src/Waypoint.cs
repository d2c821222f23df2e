using UnityEngine;

/// <summary>
/// A trigger across the road. The course's waypoints form a closed loop through next, in driving
/// order; the one marked isStart is the start/finish line.
/// </summary>
public class Waypoint : MonoBehaviour
{
	public Waypoint next;
	public bool isStart = false;
	
	// The start/finish line of the track, null where there is no course.
	public static Waypoint FindStart()
	{
		foreach (Waypoint w in FindObjectsOfType(typeof(Waypoint)))
		{
			if (w.isStart)
			{
				return w;
			}
		}
		
		return null;
	}
	
	// The waypoint whose next is this one.
	public Waypoint previous
	{
		get
		{
			foreach (Waypoint w in FindObjectsOfType(typeof(Waypoint)))
			{
				if (w.next == this)
				{
					return w;
				}
			}
			
			return null;
		}
	}
}
