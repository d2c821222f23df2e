using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Tagged "Loader": loads the shared scenes a screen needs, additively and in order, and keeps
// the root object each of them builds (named as the scene).
public class AdditiveSceneLoader : MonoBehaviour
{
	public List<string> scenes = new List<string>();
	public List<GameObject> loadedScenes = new List<GameObject>();

	private bool done = false;

	IEnumerator Start()
	{
		foreach (string scene in scenes)
		{
			yield return Utils.LoadSceneAdditive(scene);
			loadedScenes.Add(GameObject.Find(scene));
		}
		done = true;
	}

	// Yield on it to wait until the current scene's loader is done; no loader, no wait.
	public static Coroutine WaitForLoading()
	{
		GameObject go = GameObject.FindWithTag("Loader");
		if (go == null)
			return null;
		AdditiveSceneLoader loader = go.GetComponent<AdditiveSceneLoader>();
		return loader.StartCoroutine(loader.WaitImpl());
	}

	IEnumerator WaitImpl()
	{
		while (!done)
			yield return null;
	}
}
