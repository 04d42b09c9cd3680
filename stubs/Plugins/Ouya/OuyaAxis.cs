// Stand-in for the Ouya input kit's axis names. No Ouya controller is ever connected here: the game
// only keeps these in its input settings.
public enum OuyaAxis
{
	LX,
	LY,
	RX,
	RY,
	LT,
	RT
}
