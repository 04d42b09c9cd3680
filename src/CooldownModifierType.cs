/// <summary>
/// Cooldown modifier type.
/// </summary>
public enum CooldownModifierType
{
	/// <summary>
	/// NONE is zero, so an unassigned modifier type reads as NONE.
	/// </summary>
	NONE,
	INCREMENTAL,
	MULTIPLIER,
	SET,
}
