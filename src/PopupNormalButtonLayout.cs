/*
 * Button layouts for a normal popup: none, one or two.
 */
using UnityEngine;

public enum PopupNormalButtonLayout
{
	NoButton,
	SingleButton,
	TwoButton,
}
