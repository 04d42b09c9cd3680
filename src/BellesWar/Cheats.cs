/*
 * Debug toggles that AppManager holds (AppManager.instance.cheats); all off unless a developer
 * turns one on (the start's --cheat).
 */

namespace BellesWar
{
	public class Cheats
	{
		public bool forceAvatarTutorial = false;	// the avatar choice shows on every single-player start
		public bool forceGameplayTutorial = false;	// the in-match tutorial shows on every match
		public bool forceTie = false;			// every match ends in a tie
		public bool forceUnlockPowerupSlot = false;	// the power-up slot is open without buying it
		public bool forceWar = false;			// every hand goes to war
		public bool infiniteWar = false;		// with forceWar, every war goes to war again
		public bool unlimitedBadges = false;		// lives never run out
		public bool unlimitedPowerups = false;		// power-ups are never used up
	}
}
