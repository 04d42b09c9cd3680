/*
 * The table the cards are played on. Dead Man's Hand changes its look in two steps: when the mode
 * is enabled the table shows the Dead Man's marker, and when the Dead Man's round starts the normal
 * felt gives way to the Dead Man's felt.
 */
using UnityEngine;

public class GameTable : MonoBehaviour
{
	[SerializeField] private GameObject m_normalFelt;
	[SerializeField] private GameObject m_deadManFelt;
	[SerializeField] private GameObject m_deadManMarker;

	public bool isDeadManEnabled { get; private set; }
	public bool isDeadManRound { get; private set; }

	private void Start()
	{
		NGUITools.SetActive(m_deadManFelt, isDeadManRound);
		NGUITools.SetActive(m_deadManMarker, isDeadManEnabled);
	}

	public void OnDeadManEnabled()
	{
		isDeadManEnabled = true;
		NGUITools.SetActive(m_deadManMarker, true);
	}

	public void OnDeadManRoundStart()
	{
		isDeadManRound = true;
		NGUITools.SetActive(m_normalFelt, false);
		NGUITools.SetActive(m_deadManFelt, true);
	}
}
