/// <summary>
/// Outcome of a weapon use: none, success or failure, with NONE at zero.
/// </summary>
public enum WeaponResult
{
	NONE		= 0,
	SUCCESS		= 1,
	FAILURE		= 2
}
