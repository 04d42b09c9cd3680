/*
 * When an AI uses a weapon: a percent chance for each outcome of the draw; a chance above zero
 * gains m_cardChance when the card that the weapon reads (RangePoints) is m_cardValue and lower or
 * higher (m_cardRange).
 * GetChance adds a roll of 0 to 99 to that chance, so the result reaches 100 (the mark at
 * which the AI acts) with the given percent; a chance of zero gives 0.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class WeaponAI
{
	public int m_chanceWinning;
	public int m_chanceWar;
	public int m_chanceLosing;

	public int m_cardValue;
	public CardRangeAI m_cardRange;
	public int m_cardChance;

	// the points of the card that the card bonus reads
	protected abstract int RangePoints(int aiPoints, int playerPoints);

	// result is the draw's outcome for the player: PLAYER means the AI's card is losing.
	public int GetChance(CardDeck.Result result, int aiPoints, int playerPoints)
	{
		int chance;
		switch (result)
		{
			case CardDeck.Result.PLAYER: chance = m_chanceLosing; break;
			case CardDeck.Result.OPPONENT_AI: chance = m_chanceWinning; break;
			default: chance = m_chanceWar; break;
		}

		int points = RangePoints(aiPoints, playerPoints);
		bool inRange = (m_cardRange == CardRangeAI.AND_HIGHER) ? points >= m_cardValue : points <= m_cardValue;
		if (chance > 0 && inRange)
		{
			chance += m_cardChance;
		}

		return (chance > 0) ? chance + UnityEngine.Random.Range(0, 100) : 0;
	}
}
