/*
 * Weapon power-ups; the _RANDOM_ bounds span 0 to 2, leaving out LOCKED and LAW_MANS_HAND.
 */
using System;

[Serializable]
public enum WeaponPowerup
{
	LOCKED			= -1,
	NONE			= 0,
	DOUBLE_ATTACK	= 1,
	DOUBLE_DEFEND	= 2,
	LAW_MANS_HAND	= 3,

	_RANDOM_FIRST = NONE,
	_RANDOM_LAST = DOUBLE_DEFEND,
}
