/*
 * Indexes the game scene's preloaded flash animations, with NONE at -1 meaning no animation. The
 * war levels take 0 to 2 and placeholder slots fill 3 to 10. The result animations run from 11 to
 * 30, and MAX is 34. Renaming a placeholder keeps every later index unchanged.
 */
using UnityEngine;

public enum GameSwfAnims
{
	// all other animations must be loaded from the menu scene to skip flicker
	NONE = -1,
	WAR_LEVEL_ONE,
	WAR_LEVEL_TWO,
	WAR_LEVEL_THREE,
	UNUSED_2,
	UNUSED_3,
	UNUSED_4,
	UNUSED_5,
	UNUSED_6,
	UNUSED_7,
	UNUSED_8,
	UNUSED_9,
	
	// game results animations
	RESULTS_MATCH_POINTS_PLAYER,
	RESULTS_KNIFE_USED_PLAYER,
	RESULTS_GUN_USED_PLAYER,
	RESULTS_DEF_KNIFE_PLAYER,
	RESULTS_DEF_GUN_PLAYER,
	RESULTS_DEF_GUN_PLAYER_2,
	RESULTS_DEF_GUN_PLAYER_3,
	RESULTS_WARS_WON_PLAYER,
	RESULTS_DOUBLE_WAR_PLAYER,
	RESULTS_TRIPLE_WAR_PLAYER,
	/// <summary>
	/// Each opponent result sits exactly ten after its player counterpart; for example, match
	/// points are 11 for the player and 21 for the opponent.
	/// </summary>
	RESULTS_MATCH_POINTS_OPPONENT,
	RESULTS_KNIFE_USED_OPPONENT,
	RESULTS_GUN_USED_OPPONENT,
	RESULTS_DEF_KNIFE_OPPONENT,
	RESULTS_DEF_GUN_OPPONENT,
	RESULTS_DEF_GUN_OPPONENT_2,
	RESULTS_DEF_GUN_OPPONENT_3,
	RESULTS_WARS_WON_OPPONENT,
	RESULTS_DOUBLE_WAR_OPPONENT,
	RESULTS_TRIPLE_WAR_OPPONENT,
	
	// more pre-loaded animations, one extra just to be safe
	UNUSED_1,
	GAMEOVER_TIMEOUT,
	PAWN_STARS_LOGO,
	
	MAX,
}
