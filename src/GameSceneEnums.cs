/*
 * Indexes the game scene's refreshable labels, sprites and refresh markers, and names the states
 * the scene passes through. GameSceneLabels and GameSceneSprites each end in MAX, equal to their
 * number of entries: 10 labels and 20 sprites. GameSceneRefreshIndex has no MAX. GameSceneState
 * covers matching the opponent, the versus intro, draw and action input, waits on the network
 * opponent, war rounds, pause, dead man checks, game result and the bet prompt.
 */
using UnityEngine;

// labels to be refreshed: may want to shift this to the base object, nominally all of them
public enum GameSceneLabels
{
	// text objects
	PLAYER_NAME,
	PLAYER_SCORE,
	PLAYER_CARD_COUNT,
	OPPONENT_SCORE,
	OPPONENT_NAME,
	OPPONENT_CARD_COUNT,
	
	// countdown: two digit minutes
	TIMER_MIN_TENS,
	/// <summary>
	/// With the tens label above, a countdown of 12:05 shows 1 and 2 in the minute labels and 0 and
	/// 5 in the seconds labels below.
	/// </summary>
	TIMER_MIN_UNITS,
	
	// countdown: two digit seconds
	TIMER_SEC_TENS,
	TIMER_SEC_UNITS,
	
	MAX,
}

public enum GameSceneSprites
{
	// refresh confirm sprites
	GUN_REFRESH,
	KNIFE_REFRESH,
	
	// button glow sprites
	GUN_BUTTON,
	KNIFE_BUTTON,
	GUN_GLOW,
	KNIFE_GLOW,
	
	// player portraits and background
	PLAYER_PORTRAIT,
	PLAYER_BG,
	
	// player meters showing available offense / defense power
	PLAYER_OFFENSIVE_GLOW,
	PLAYER_OFFENSIVE_POWER,
	PLAYER_DEFENSIVE_GLOW,
	PLAYER_DEFENSIVE_POWER,
	
	// opponent portraits and background
	OPPONENT_PORTRAIT,
	OPPONENT_BG,
	
	// opponent meters showing available offense / defense power
	OPPONENT_OFFENSIVE_GLOW,
	OPPONENT_OFFENSIVE_POWER,
	OPPONENT_DEFENSIVE_GLOW,
	OPPONENT_DEFENSIVE_POWER,
	
	// tap to continue and glow for it
	DECK_GLOW,
	TAP_GLOW,
	
	/// <summary>
	/// MAX is 20, the number of sprites listed above it.
	/// </summary>
	MAX,
}

public enum GameSceneRefreshIndex
{
	/// <summary>
	/// GUN_REFRESH and KNIFE_REFRESH are 0 and 1 here and in GameSceneSprites, so the two enums
	/// agree on those values.
	/// </summary>
	GUN_REFRESH,
	KNIFE_REFRESH,
}

// the various states of the game scene
public enum GameSceneState
{
	NONE,		// not used, when pause by original array index syncing
	
	OPPONENT,	// player 2, awaiting connections
	VERSUS,		// player 1 and player 2 are ready to go, animate the same "click ready" as a player
	READY,		// starting button for the opponent for local view
	
	DRAW_INPUT,	// player input allowed until a board button is pressed (different ready)
	DRAW_WAIT,	// display of waiting for network opponent to choose their action
	
	ACTION_INPUT,	// player input allowed until card is dealt
	ACTION_WAIT,	// display of waiting for the dealer to deal a card
	ACTION_TAKEN,	// animation of taking action, wait to continue to next hand
	
	HAND_WAIT,	// intermediate wait during hand value display
	
	WAR_RESULT,	// result wait / animation
	
	WAR_START,	// war start, disables outcome deal button / input
	
	WAR_SHUFFLE,	// war shuffle animation
	
	WAR_DRAW,	// war draw card waiting for network opponent to pull card
	
	PAUSE,		// pausing game activity
	
	GAME_RESULT,	// game is finished go back to main menu
	
	DEAD_MAN_INTRO,	// dram intro, back space destroyed
	
	DEAD_MAN_CHECK, // dead man card check
	
	/// <summary>
	/// BET has value 18, because values follow the order of declaration; a state inserted above it
	/// renumbers BET and every state after the insertion.
	/// </summary>
	BET,		// Initial Bet Prompt state for use of coin feature
}
