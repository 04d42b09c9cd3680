/*
 * A territory pin on the single-player map. It names the territory and the opponent fought there
 * (an OpponentConfig entry); MapPanelLogic lets only unlocked pins start a game and calls Beat on
 * the pins the saved progress has cleared, which unlocks them and shows their beaten marker.
 */
using UnityEngine;

namespace BellesWar
{
	public class LevelPin : MonoBehaviour
	{
		public bool m_isUnlocked = false;
		public string territoryName = string.Empty;
		public string opponentName = string.Empty;

		[SerializeField] private GameObject m_beatenMarker;

		public bool isBeaten { get; private set; }

		public void Beat()
		{
			isBeaten = true;
			m_isUnlocked = true;

			if (m_beatenMarker != null)
			{
				NGUITools.SetActive(m_beatenMarker, true);
			}
		}
	}
}
