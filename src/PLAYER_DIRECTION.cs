/// <summary>
/// Directions FPSInputController lets the player move in.
/// </summary>
public enum PLAYER_DIRECTION
{
	LEFT,
	RIGHT,
	BOTH
}
