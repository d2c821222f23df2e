using UnityEngine;

public enum StartPositionType
{
	player,
	podium,
	normal
}

/// <summary>
/// A spot tagged StartLocation where VehicleSetup places a car: the player's spot, a podium spot
/// for the car with this rank in the standings (0 = first), or a plain grid spot.
/// </summary>
public class StartPosition : MonoBehaviour
{
	public StartPositionType type = StartPositionType.normal;
	public int rank = 0;
}
