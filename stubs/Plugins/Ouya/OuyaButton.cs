// Stand-in for the Ouya input kit's button names. No Ouya controller is ever connected here: the game
// only keeps these in its input settings.
public enum OuyaButton
{
	O,
	U,
	Y,
	A,
	LB,
	RB,
	L3,
	R3,
	DPadUp,
	DPadDown,
	DPadLeft,
	DPadRight,
	System
}
