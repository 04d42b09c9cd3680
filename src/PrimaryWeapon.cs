/// <summary>
/// The list of primary weapons.
/// </summary>
using System;

[Serializable]
public enum PrimaryWeapon
{
	NULL,
	GUN,
	LASSO,
	TEQUILA,
	
	/// <summary>
	/// The two aliases equal GUN (1) and TEQUILA (3), which bounds a range that leaves out NULL
	/// (0).
	/// </summary>
	_RANDOM_FIRST = GUN,
	_RANDOM_LAST = TEQUILA,
}
