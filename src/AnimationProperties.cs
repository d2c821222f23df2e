using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base playback speeds of a model's animation clips.
/// </summary>
[System.Serializable]
public class AnimationProperties
{
	[System.Serializable]
	public class ClipSpeed
	{
		public string clipName;
		public float baseSpeed = 1.0f;
	}
	
	public List<ClipSpeed> clips = new List<ClipSpeed>();
	
	// Clips not listed play at speed 1.
	public float GetBaseSpeed(string clipName)
	{
		foreach (ClipSpeed c in clips)
		{
			if (c.clipName == clipName)
			{
				return c.baseSpeed;
			}
		}
		
		return 1.0f;
	}
}
