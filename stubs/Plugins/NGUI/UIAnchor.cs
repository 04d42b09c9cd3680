// Stand-in for NGUI's UIAnchor: marks the side of the screen a panel sticks to, and keeps the settings
// the game gives it (its panel, camera and offset). Screen placement is not computed: nothing is drawn.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center
	}

	public Camera uiCamera;
	public UIPanel panelContainer;
	public Side side = Side.Center;
	public Vector2 relativeOffset;
}
