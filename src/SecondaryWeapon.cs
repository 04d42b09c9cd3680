/*
 * Secondary weapons; _RANDOM_FIRST and _RANDOM_LAST alias KNIFE and DYNAMITE, spanning 1 to 3
 * without NULL.
 */
using System;

[Serializable]
public enum SecondaryWeapon
{
    NULL		= 0,
    KNIFE		= 1,
	SMOKE_BOMB	= 2,
    DYNAMITE	= 3,

    _RANDOM_FIRST = KNIFE,
    _RANDOM_LAST = DYNAMITE,
}
