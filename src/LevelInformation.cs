using UnityEngine;

/// <summary>
/// Per track scoring limits, handed to the statics HUDGUI reads when the track wakes up.
/// </summary>
public class LevelInformation : MonoBehaviour
{
	//a finish time at or over this scores nothing
	public float levelMaxTime = 180.0f;
	//the score for a finish time of zero
	public int levelMaxScore = 1000;
	
	public static float maxTime = 180.0f;
	public static int maxScore = 1000;
	
	void Awake()
	{
		maxTime = levelMaxTime;
		maxScore = levelMaxScore;
	}
}
