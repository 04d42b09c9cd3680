/*
 * Hidden tweaks that AppManager holds (AppManager.instance.easterEggs).
 */

namespace BellesWar
{
	public class EasterEggs
	{
		public float voPitch = 1f;	// pitch multiplier of the voice-over clips
	}
}
