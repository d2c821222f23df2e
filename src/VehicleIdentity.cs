// Which car a thing belongs to; All means any car (Item.canBeUsedBy).
public enum VehicleIdentity
{
	All,
	Red,
	Blue,
	Green,
	Yellow,
	Purple,
}
