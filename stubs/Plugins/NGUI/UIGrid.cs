// Stand-in for NGUI's UIGrid: lays out its active children in cells, in rows (Horizontal) or columns
// (Vertical), starting a new line after maxPerLine cells (0: one line).
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Orders the children by name before placing them.</summary>
	public bool sorted;
	/// <summary>Leaves inactive children out of the layout.</summary>
	public bool hideInactive = true;
	/// <summary>Lays out again on the next LateUpdate.</summary>
	public bool repositionNow;

	private void Start()
	{
		Reposition();
	}

	private void LateUpdate()
	{
		if (repositionNow)
		{
			Reposition();
		}
	}

	/// <summary>Places every child at its cell: the first at (0, 0), x growing right and y growing down.</summary>
	public void Reposition()
	{
		repositionNow = false;
		List<Transform> children = new List<Transform>();
		foreach (Transform child in transform)
		{
			if (!hideInactive || child.gameObject.activeSelf)
			{
				children.Add(child);
			}
		}
		if (sorted)
		{
			children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		}
		int x = 0;
		int y = 0;
		foreach (Transform child in children)
		{
			float depth = child.localPosition.z;
			child.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, 0f - cellHeight * y, depth)
				: new Vector3(cellWidth * y, 0f - cellHeight * x, depth);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}
