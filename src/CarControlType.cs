// Who drives a car: the player's input or the AI driver.
public enum CarControlType
{
	Player,
	AI,
}
