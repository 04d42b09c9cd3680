/*
 * A gamepad-selectable UI element that holds its action, highlight and lose-focus callbacks, its
 * navigation links and a cursor offset. Each of the four directions has a link as a reference, an
 * object and an index. It also keeps the local scale recorded in Awake, which callers read through
 * originalScale.
 */
using System;
using UnityEngine;
using Holoville.HOTween;

public class GamepadUiObject : MonoBehaviour
{
	[HideInInspector]
	public bool 
	isActive = true;
	public Action< GameObject > gamepadUiObjectAction, onHighlightAction, onLoseFocusAction;
	public GamepadUiNavigationReference m_referenceUp, m_referenceLeft, m_referenceRight, m_referenceDown;
	public GamepadUiObject m_objectUp, m_objectLeft, m_objectRight, m_objectDown;
	public int m_indexUp, m_indexLeft, m_indexRight, m_indexDown;
	public Vector2 m_panelCursorOffset;
	private Vector3 m_originalScale;
	public Vector3 originalScale 
	{ 
		get
		{
			return m_originalScale;
		}
	}

	void Awake()
	{
		SetOriginalScale();
	}

	/// <summary>
	/// Copies only the twelve direction fields. Callbacks, isActive, the cursor offset and the
	/// recorded scale stay as they were.
	/// </summary>
	public void CopyFrom( GamepadUiObject o )
	{
		this.m_referenceUp = o.m_referenceUp;
		this.m_referenceLeft = o.m_referenceLeft;
		this.m_referenceRight = o.m_referenceRight;
		this.m_referenceDown = o.m_referenceDown;
		this.m_objectUp = o.m_objectUp;
		this.m_objectLeft = o.m_objectLeft;
		this.m_objectRight = o.m_objectRight;
		this.m_objectDown = o.m_objectDown;
		this.m_indexUp = o.m_indexUp;
		this.m_indexLeft = o.m_indexLeft;
		this.m_indexRight = o.m_indexRight;
		this.m_indexDown = o.m_indexDown;
	}

	/// <summary>
	/// Overwrites the recorded scale with the current localScale. Awake calls it once, and any
	/// later call replaces that value.
	/// </summary>
	public void SetOriginalScale()
	{
		this.m_originalScale = this.transform.localScale;
	}
}
