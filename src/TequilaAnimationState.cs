/// <summary>
/// Tequila animation outcomes: pass or drunk.
/// </summary>
public enum TequilaAnimationState
{
	PASS, DRUNK
}
