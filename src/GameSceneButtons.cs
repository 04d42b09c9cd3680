/*
 * Indexes the board's buttons and card-count objects; MAX is 6, the number of entries before it.
 */
using UnityEngine;

// the different states of the game board
public enum GameSceneButtons
{
	// buttons
	KNIFE,
	GUN,
	
	// also a button but drives the game to next state
	DECK,
	
	// real play card count objects
	CARD_DEAL,		// dealer card count, 0..max(1)
	CARD_KNIFE,		// player card count, 0..max(8)
	CARD_GUN,		// player card count, 0..max(8)
	
	MAX,
}
