/*
 * Holds the configuration and state of a gamepad-navigable UI: a list of selectable objects with
 * an index picking the current one, flags for cursor, scale tweening, wrapping and back-button
 * behaviour, tween parameters and scroll-view references. Only the currentGamepadUiObject getter
 * has logic here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Pelsatia;

public class GamepadUiController : MonoBehaviour
{
	private const float MAX_SCALE = 0.9f;
	private const float MIN_SCALE = 1.2f;
	private const float SCROLL_ITEM_OFFSET = 0f;
	private const float SCROLL_WHEEL_FACTOR = .01f;
	private int m_currentIndex = 0;
	[HideInInspector]
	public bool isActive = true;
	public bool isCursorShown = true, isScaleTweened = true, isWrap = true, isBackButtonSelectable = true, isScrollUsed;

	public List<GamepadUiObject> uiObjects = new List<GamepadUiObject>();
	public GamepadUiObject currentGamepadUiObject
	{
		// Indexes uiObjects with m_currentIndex, which starts at 0, so an empty list throws
		// ArgumentOutOfRangeException.
		get { return uiObjects[m_currentIndex]; }
	}

	public Action backButtonAction;
	public GamepadUiObject backButtonUiObject;
	TweenParms m_selectedParm, m_restoreParm;


	//Nav Style property
	[SerializeField]
	private GamepadUiNavigationStyle m_navStyle;

	//Scroll NavStyle references PLEASE READ!!!
	public GameObject m_scrollView;
	UIDraggablePanel m_dragPanel;
	public ScrollType m_scrollType;
	UIGrid m_grid;
	private ScrollDirection m_scrollDirection;

	public bool isCursorStartOffscreen = false;
}
