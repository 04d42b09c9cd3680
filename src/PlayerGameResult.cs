/// <summary>
/// Player game result.
/// </summary>
public enum PlayerGameResult
{
	/// <summary>
	/// WIN is zero, so an unassigned PlayerGameResult reads as WIN.
	/// </summary>
	WIN,
	LOSS,
	TIE,
}
