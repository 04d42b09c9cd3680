/*
 * Holds the match's player setup: both WeaponLoadOuts, the opponent, the player's color and replay
 * data. Opponents come from one of the bot setters or from SetNetworkOpponent with a name and
 * avatar id. Counters track plays, multiplays and consecutive peer connects, and only the last two
 * have their own reset calls.
 */
using UnityEngine;


public interface CoreInterface
{
	// the player's loadout
	WeaponLoadOut playerLoadOut 	{ get; }

	// the opponent
	GameOpponent opponent		{ get; }
	

	// the opponent's loadout
	WeaponLoadOut opponentLoadOut	{ get; }

	// replay data
	int replayCount			{ get; set; }
	bool isReplay			{ get; set; }
	
	// the color of this player
	Color playerColor 		{ get; }
	
	// set both player and opponents loadouts
	void SetGameLoadOuts(WeaponLoadOut localLoadOut, WeaponLoadOut remoteLoadOut);
	
	// set a simple bot
	void SetRandomAiOpponent();
	void SetRematchBotOpponent();
	void SetRandomBotOpponent();
	
	// peer connects since last cleared
	int consecutivePeerConnects		{ get; }
	void ClearConsecutivePeerConnects();
	
	// external players
	void SetNetworkOpponent(string name, string avatarId);
	
	// play tracking
	int GetPlays();
	int GetMultiplays();
	void AddPlay();
	void AddMultiplay();
	void ResetMultiplays();
	
	void ConsecutivePlayPaused();
	void CheckConsecutivePlayPause();

	void ClearPlayers();
}
