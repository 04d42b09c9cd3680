/*
 * When an AI uses a secondary (defend) weapon (WeaponAI): the card bonus reads the AI's own card.
 */
using System;

[Serializable]
public class SecondaryWeaponAI : WeaponAI
{
	public SecondaryWeapon m_weapon;

	protected override int RangePoints(int aiPoints, int playerPoints)
	{
		return aiPoints;
	}
}
