/// <summary>
/// The kind of ground a terrain splat layer shows.
/// </summary>
public enum TerrainType
{
	grass,
	sand,
	dirt,
	rock
}
