/*
 * A single player opponent: the character's name, avatar and colour, the profile counter its
 * defeats raise, how quickly it draws and acts, how well it reads the cards, and how it uses
 * each primary and secondary weapon.
 */
using System.Collections.Generic;
using UnityEngine;

public class AI : ScriptableObject
{
	// Card points run from 0 (a two) to 13 (a joker), see Card.GetPoints.
	private const int MAX_POINTS = 13;

	public string m_characterName;
	public string m_avatarId;
	public Color m_opponentColor = new Color(0.75f, 0.75f, 0.75f);
	public ProfileEnum m_winProfileVar;

	// Seconds: the draw time is random from m_minDrawTime up to the game's maximum draw time,
	// the action time from m_minActionTime to m_maxActionTime.
	public float m_minDrawTime = 1f;
	public float m_minActionTime = 0.5f;
	public float m_maxActionTime = 2f;

	// How many points the AI may misjudge a card by, either way (0 reads every card right).
	public int m_pointError;

	public List<PrimaryWeaponAI> m_primaryWeaponAi = new List<PrimaryWeaponAI>();
	public List<SecondaryWeaponAI> m_secondaryWeaponAi = new List<SecondaryWeaponAI>();

	// The AI of the weapon; a weapon with no entry is never used.
	public PrimaryWeaponAI GetPrimaryAi(PrimaryWeapon weapon)
	{
		foreach (PrimaryWeaponAI weaponAi in m_primaryWeaponAi)
		{
			if (weaponAi.m_weapon == weapon)
			{
				return weaponAi;
			}
		}

		return new PrimaryWeaponAI { m_weapon = weapon };
	}

	public SecondaryWeaponAI GetSecondaryAi(SecondaryWeapon weapon)
	{
		foreach (SecondaryWeaponAI weaponAi in m_secondaryWeaponAi)
		{
			if (weaponAi.m_weapon == weapon)
			{
				return weaponAi;
			}
		}

		return new SecondaryWeaponAI { m_weapon = weapon };
	}

	// The points as the AI reads them.
	public int AdjustedPointValue(int points)
	{
		if (m_pointError <= 0)
		{
			return points;
		}

		return Mathf.Clamp(points + Random.Range(-m_pointError, m_pointError + 1), 0, MAX_POINTS);
	}
}
