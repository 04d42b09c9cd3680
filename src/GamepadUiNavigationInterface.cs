/*
 * Covers gamepad UI navigation: the style a menu uses, reference events with DISABLED at -1, and a
 * scroll callback that receives the sender object.
 */
using UnityEngine;

public enum GamepadUiNavigationStyle
{
	HORIZONTAL,
	VERTICAL,
	BOTH,
	CUSTOM,
}

public enum GamepadUiNavigationReference
{
	DISABLED = -1,
	GAMEPAD_UI_OBJECT,
	BACK_BUTTON,
	
	// custom style events below
	SELECT_FIRST,
	SELECT_PREVIOUS,
	SELECT_NEXT,
	SELECT_LAST,
	
	// picker dialogues, pass the selection index
	SELECTION_INDEX,
}

// scroll event
public delegate void GamepadUiScrollAction(GameObject sender);
