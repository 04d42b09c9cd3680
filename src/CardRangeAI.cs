/// <summary>
/// Card range.
/// </summary>
public enum CardRangeAI
{
	/// <summary>
	/// AND_LOWER is 0 and AND_HIGHER is 1, so AND_LOWER is the default.
	/// </summary>
	AND_LOWER,
	AND_HIGHER,
}
