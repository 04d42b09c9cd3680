/// <summary>
/// Smoke bomb animation phases: drop and explode.
/// </summary>
public enum SmokebombAnimationState
{
	DROP, EXPLODE
}
