using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class Utils
{
	// The side a stat bar empties towards; its filled part stays anchored on that side.
	public enum DrainDirection
	{
		left,
		right,
		up,
		down,
	}

	// Runs coroutines that must outlive a scene load (the caller's object is destroyed by it).
	private class Runner : MonoBehaviour
	{
	}

	private static Runner runner;
	private static Dictionary<Renderer, Stack<Material[]>> pushedMaterials = new Dictionary<Renderer, Stack<Material[]>>();

	public static Coroutine Run(IEnumerator routine)
	{
		if (runner == null)
		{
			GameObject go = new GameObject("Runner");
			Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<Runner>();
		}
		return runner.StartCoroutine(routine);
	}

	public static Coroutine LoadScene(string name)
	{
		Application.LoadLevel(name);
		return Run(WaitForLoad());
	}

	public static Coroutine LoadSceneAdditive(string name)
	{
		Application.LoadLevelAdditive(name);
		return Run(WaitForLoad());
	}

	static IEnumerator WaitForLoad()
	{
		do
		{
			yield return null;
		} while (Application.isLoadingLevel);
	}

	public static T GetComponentInParents<T>(Transform t) where T : Component
	{
		while (t != null)
		{
			T c = t.GetComponent<T>();
			if (c != null)
				return c;
			t = t.parent;
		}
		return null;
	}

	// The layer's bit for a layer mask.
	public static int GetLayer(string name)
	{
		return 1 << LayerMask.NameToLayer(name);
	}

	public static void SafeDestroy(GameObject go)
	{
		if (go != null)
			Object.Destroy(go);
	}

	public static T PickRandom<T>(IList<T> list)
	{
		if (list.Count == 0)
			return default(T);
		return list[Random.Range(0, list.Count)];
	}

	// Odds per entry, summing to 1.
	public static T PickRandom<T>(IList<T> list, IList<float> odds)
	{
		if (list.Count == 0)
			return default(T);
		float r = Random.value;
		float sum = 0f;
		for (int i = 0; i < list.Count; i++)
		{
			sum += odds[i];
			if (r < sum)
				return list[i];
		}
		// Rounding left r above the sum: the last entry.
		return list[list.Count - 1];
	}

	public static T PickRandomAndRemove<T>(List<T> list)
	{
		int i = Random.Range(0, list.Count);
		T item = list[i];
		list.RemoveAt(i);
		return item;
	}

	public static Vector3 FlattenY(Vector3 v)
	{
		return new Vector3(v.x, 0f, v.z);
	}

	public static bool ApproximatelyEqual(Vector3 a, Vector3 b)
	{
		return (a - b).sqrMagnitude < 1e-4f;
	}

	// Particle materials tint through _TintColor, others through their main colour.
	public static Color GetColor(Material m)
	{
		return m.HasProperty("_TintColor") ? m.GetColor("_TintColor") : m.color;
	}

	public static void SetColor(Material m, Color c)
	{
		if (m.HasProperty("_TintColor"))
			m.SetColor("_TintColor", c);
		else
			m.color = c;
	}

	// The object itself or its first descendant with the tag, depth first.
	public static GameObject FindTagged(GameObject go, string tag)
	{
		if (go.CompareTag(tag))
			return go;
		foreach (Transform child in go.transform)
		{
			GameObject found = FindTagged(child.gameObject, tag);
			if (found != null)
				return found;
		}
		return null;
	}

	public static void MirrorTransform(Plane plane, Transform src, Transform dst)
	{
		dst.position = src.position - 2f * plane.GetDistanceToPoint(src.position) * plane.normal;
		dst.rotation = Quaternion.LookRotation(Reflect(src.forward, plane.normal), Reflect(src.up, plane.normal));
	}

	static Vector3 Reflect(Vector3 v, Vector3 n)
	{
		return v - 2f * Vector3.Dot(v, n) * n;
	}

	public static int CyclicAdd(int v, int add, int count)
	{
		return (v + add).Cycle(count);
	}

	// Draws the filled part (value 0..1) of a bar in rect.
	public static void SimpleStatBar(Rect rect, Texture2D texture, float value, DrainDirection direction)
	{
		value = Mathf.Clamp01(value);
		Rect filled = rect;
		switch (direction)
		{
			case DrainDirection.left:
				filled.width = rect.width * value;
				break;
			case DrainDirection.right:
				filled.width = rect.width * value;
				filled.x = rect.x + rect.width - filled.width;
				break;
			case DrainDirection.up:
				filled.height = rect.height * value;
				break;
			case DrainDirection.down:
				filled.height = rect.height * value;
				filled.y = rect.y + rect.height - filled.height;
				break;
		}
		if (value > 0f)
			GUI.DrawTexture(filled, texture);
	}

	// Adds a copy of the material over the renderer's own; returns the copy to animate.
	public static Material PushMaterial(Renderer r, Material m)
	{
		Material[] old = r.sharedMaterials;
		Stack<Material[]> stack;
		if (!pushedMaterials.TryGetValue(r, out stack))
		{
			stack = new Stack<Material[]>();
			pushedMaterials[r] = stack;
		}
		stack.Push(old);
		Material copy = new Material(m);
		Material[] mats = new Material[old.Length + 1];
		old.CopyTo(mats, 0);
		mats[old.Length] = copy;
		r.materials = mats;
		return copy;
	}

	public static void PopMaterial(Renderer r)
	{
		Stack<Material[]> stack;
		if (!pushedMaterials.TryGetValue(r, out stack))
			return;
		r.materials = stack.Pop();
		if (stack.Count == 0)
			pushedMaterials.Remove(r);
	}
}

public static class UtilsExtensions
{
	// Wraps into 0..count-1, negatives too: (-1).Cycle(3) == 2.
	public static int Cycle(this int v, int count)
	{
		return ((v % count) + count) % count;
	}

	public static Vector2 Center(this Rect r)
	{
		return new Vector2(r.x + r.width * 0.5f, r.y + r.height * 0.5f);
	}
}
