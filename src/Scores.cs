/*
 * Tracks which levels the player has finished, using EncryptedPrefs keys built from a fixed prefix
 * plus the level name. Each key holds "u" by default and "f" once finished. When both of two
 * specific levels become finished, GameObjects subscribed through SubscribeToUnlocks receive an
 * "Unlocked" message with translated text.
 */
using UnityEngine;
using System.Collections.Generic;

public class Scores : MonoBehaviour
{
	private const string levelTag = "_lf_";
	public string unlockTextID;
	private Translator trans;
	private static List<GameObject> unlockListeners = new List<GameObject>();

	void Start()
	{
		trans = Languages.GetTranslator("vehicles");
	}

	private void FinishLevel(string lvl)
	{
		// The level is marked only on its first finish, so the unlock check below can fire just
		// once, on the call that completes the pair.
		if(EncryptedPrefs.Get(levelTag + lvl, "u") == "u")
		{
			EncryptedPrefs.Set(levelTag + lvl, "f");
			if((lvl == "BikiniBottom" || lvl == "Central Park Zoo")
				&& EncryptedPrefs.Get(levelTag + "BikiniBottom", "u") == "f"
				&& EncryptedPrefs.Get(levelTag + "Central Park Zoo", "u") == "f")
			{
				InformUnlock(lvl);
			}
		}
	}

	private void InformUnlock(string lvl)
	{
		foreach (var go in unlockListeners)
			if (go)
				go.SendMessage("Unlocked", trans.Translate(unlockTextID));			
	}

	public static bool AreLevelsFinished(List<string> levelNames)
	{
		bool rVal = true;
		foreach(string name in levelNames)
		{
			// An empty list returns true.
			rVal = rVal && EncryptedPrefs.Get(levelTag + name, "u") == "f";
		}
		return rVal;
	}

	public static bool IsLevelFinished(string levelName)
	{
		return EncryptedPrefs.Get(levelTag + levelName, "u") == "f";
	}

	public static void SubscribeToUnlocks(GameObject go) {
		unlockListeners.Add(go);
	}

	public static void UnsubscribeToUnlocks(GameObject go) {
		unlockListeners.Remove(go);
	}

	void DoUnlocking(List<RaceData> results)
	{
		// Only the vehicle in the first slot of results counts. Its Player tag means the currently
		// loaded level is marked finished.
		if(results[0].vehicle.tag == "Player")
		{
			FinishLevel(Application.loadedLevelName);
		}
	}
}
