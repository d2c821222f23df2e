/// <summary>
/// Why a racer smirks; HUDGUI pops up the smirk by this name.
/// </summary>
public enum SmirkType
{
	generic,
	speed,
	goo,
	missile
}
