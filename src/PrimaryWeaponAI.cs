/*
 * When an AI uses a primary (attack) weapon (WeaponAI): the card bonus reads the player's card.
 */
using System;

[Serializable]
public class PrimaryWeaponAI : WeaponAI
{
	public PrimaryWeapon m_weapon;

	protected override int RangePoints(int aiPoints, int playerPoints)
	{
		return playerPoints;
	}
}
