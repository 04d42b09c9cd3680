/*
 * Whether a weapon's lock is forced either way or left to DEFAULT.
 */
using System;

[Serializable]
public enum WeaponUnlockState
{
	FORCE_LOCKED	= 0,
	FORCE_UNLOCKED	= 1,
	DEFAULT			= 2
}
