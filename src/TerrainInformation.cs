using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The terrain's mix map (tag "TerrainInformation"): a grid of splat layer weights laid over the
/// area's x/z bounds, and the ground type each layer shows.
/// </summary>
public class TerrainInformation : MonoBehaviour
{
	// Only x/z of the area are used.
	public Bounds area;
	// Grid cells along x and along z.
	public int columns = 2;
	public int rows = 2;
	// The ground type of each splat layer.
	public TerrainType[] layerTypes;
	// Weights by cell, then layer: index (row * columns + column) * layers + layer.
	public float[] weights;

	/// <summary>
	/// The layer weights at a world point, blended between the four nearest cells; points outside
	/// the area take the edge's.
	/// </summary>
	public float[] TerrainCoordinate(Vector3 point)
	{
		Vector3 min = area.min;
		Vector3 size = area.size;
		float x = Mathf.Clamp01((point.x - min.x) / size.x) * (columns - 1);
		float z = Mathf.Clamp01((point.z - min.z) / size.z) * (rows - 1);

		int x0 = Mathf.FloorToInt(x);
		int z0 = Mathf.FloorToInt(z);
		int x1 = Mathf.Min(x0 + 1, columns - 1);
		int z1 = Mathf.Min(z0 + 1, rows - 1);
		float fx = x - x0;
		float fz = z - z0;

		int layers = layerTypes.Length;
		float[] mix = new float[layers];

		for (int i = 0; i < layers; i++)
		{
			float near = Mathf.Lerp(Weight(x0, z0, i), Weight(x1, z0, i), fx);
			float far = Mathf.Lerp(Weight(x0, z1, i), Weight(x1, z1, i), fx);
			mix[i] = Mathf.Lerp(near, far, fz);
		}

		return mix;
	}

	float Weight(int column, int row, int layer)
	{
		return weights[(row * columns + column) * layerTypes.Length + layer];
	}

	/// <summary>
	/// The splat layers showing this ground type.
	/// </summary>
	public int[] GetIndices(TerrainType type)
	{
		List<int> indices = new List<int>();

		for (int i = 0; i < layerTypes.Length; i++)
		{
			if (layerTypes[i] == type)
			{
				indices.Add(i);
			}
		}

		return indices.ToArray();
	}
}
