/*
 * Non-generic IEnumerator over a list copied from the given nodes. It starts before the first
 * element, and Step can also jump several positions, forward or back. Any move that would leave
 * the list is refused and the position is kept.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Pelsatia {

public class NodeEnumerator<T> : IEnumerator
{
	private List<T> m_nodes;
	private int m_position = -1;

	public NodeEnumerator(IEnumerable<T> existingNodes)
	{
		m_nodes = (new List<T>(existingNodes));
	}

	public bool MoveNext()
	{
		if (IsPositionValid(1))
		{
			m_position++;
			return true;
		}
		return false;
	}

	public void Reset()
	{
		m_position = -1;
	}

	/// <summary>
	/// A move is refused as a whole. With four nodes at position 2, Step(2) gives 4, which is not
	/// below the count, so it returns false and the position stays 2.
	/// </summary>
	public bool Step(int steps = 1)
	{
		if (IsPositionValid(steps))
		{
			m_position += steps;
			return true;
		}
		return false;
	}

	public object Current
	{
		get
		{
			if (m_position < m_nodes.Count && m_position > -1)
			{
				return m_nodes[m_position];
			}
			Debug.LogError("Tree: You're overstepping or understepping the array. Returning Null");
			// Out of range yields default(T), which is null for reference types but, for example,
			// 0 for int.
			return default(T);
		}
	}

	private bool IsPositionValid(int steps = 0)
	{
		if (m_position + steps < m_nodes.Count && m_position + steps > -1)
		{
			return true;
		}
		return false;
	}
}

}
