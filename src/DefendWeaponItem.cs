/*
 * Defines a secondary (defend) weapon entry with its count, cooldown and the profile counters it
 * reports. It decides whether this game's uses pushed its unlock counter across the threshold,
 * using the same arithmetic as the attack item.
 */
using UnityEngine;
using Pelsatia;
using BellesWar;

[System.Serializable]
public class DefendWeaponItem : WeaponItem
{
    public SecondaryWeapon m_id = SecondaryWeapon.NULL;

    public int m_count = 0;
    public int m_cooldown = 0;
    
    public ProfileEnum m_usedProfileId;
    public ProfileEnum m_beatProfileId;
    
    public override bool WasUnlockedThisGame(CoreInterface coreInterface)
    {
		WeaponLoadOut playerLoadOut = coreInterface.playerLoadOut;
		// Only an item whose unlock counter is the one the equipped secondary increments can have
		// crossed its threshold this game.
		if(playerLoadOut != null && playerLoadOut.secondaryUsedProfileId == m_unlockProfileId)
		{
			Player gameData = AppMonoManagerBase<GlobalManager>.instance.player;
			int timesUsedThisGame = gameData.secondaryUsed;
			if(timesUsedThisGame > 0 && m_unlockProfileId != ProfileEnum.NONE)
			{
				int timesUsedTotal = ProfileManager.instance.GetInt(m_unlockProfileId);
				int timesUsedBeforeThisGame = timesUsedTotal - timesUsedThisGame;
				return timesUsedBeforeThisGame < m_unlockThreshold && timesUsedTotal >= m_unlockThreshold;
			}
		}
		return false;
    }
}
