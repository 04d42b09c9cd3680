/// <summary>
/// Type of bet.
/// </summary>
public enum BetType
{
	/// <summary>
	/// The explicit zero makes NONE the value of any BetType field left unassigned.
	/// </summary>
	NONE = 0,
	MINIMUM,
	MEDIUM,
	MAXIMUM,
}
