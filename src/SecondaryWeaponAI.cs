/*
 * When an AI uses a secondary (defend) weapon: a percent chance for each outcome of the draw; a
 * chance above zero gains m_cardChance when the AI's own card is m_cardValue and lower or higher
 * (m_cardRange).
 * GetChance adds a roll of 0 to 99 to that chance, so the result reaches 100 (the mark at
 * which the AI acts) with the given percent; a chance of zero gives 0.
 */
using System;
using UnityEngine;

[Serializable]
public class SecondaryWeaponAI
{
	public SecondaryWeapon m_weapon;

	public int m_chanceWinning;
	public int m_chanceWar;
	public int m_chanceLosing;

	public int m_cardValue;
	public CardRangeAI m_cardRange;
	public int m_cardChance;

	// result is the draw's outcome for the player: OPPONENT_AI means the AI's card is winning.
	public int GetChance(CardDeck.Result result, int aiPoints, int playerPoints)
	{
		int chance;
		switch (result)
		{
			case CardDeck.Result.PLAYER: chance = m_chanceLosing; break;
			case CardDeck.Result.OPPONENT_AI: chance = m_chanceWinning; break;
			default: chance = m_chanceWar; break;
		}

		bool inRange = (m_cardRange == CardRangeAI.AND_HIGHER) ? aiPoints >= m_cardValue : aiPoints <= m_cardValue;
		if (chance > 0 && inRange)
		{
			chance += m_cardChance;
		}

		return (chance > 0) ? chance + UnityEngine.Random.Range(0, 100) : 0;
	}
}
