/*
 * Defines a primary (attack) weapon entry with its count, cooldown and the profile counters it
 * reports. It decides whether this game's uses pushed its unlock counter across the threshold.
 */
using UnityEngine;
using Pelsatia;
using BellesWar;

[System.Serializable]
public class AttackWeaponItem : WeaponItem
{
    public PrimaryWeapon m_id = PrimaryWeapon.NULL;

    public int m_count = 0;
    public int m_cooldown = 0;
    
    public ProfileEnum m_usedProfileId;
    public ProfileEnum m_beatProfileId;
    public override bool WasUnlockedThisGame(CoreInterface coreInterface)
    {
		WeaponLoadOut playerLoadOut = coreInterface.playerLoadOut;
		if(playerLoadOut != null && playerLoadOut.primaryUsedProfileId == m_unlockProfileId)
		{
			Player gameData = AppMonoManagerBase<GlobalManager>.instance.player;
			int timesUsedThisGame = gameData.primaryUsed;
			if(timesUsedThisGame > 0 && m_unlockProfileId != ProfileEnum.NONE)
			{
				int timesUsedTotal = ProfileManager.instance.GetInt(m_unlockProfileId);
				int timesUsedBeforeThisGame = timesUsedTotal - timesUsedThisGame;
				// Example: with threshold 10, total 12 and 3 uses this game, the count before this
				// game is 9, so the threshold was crossed now and this returns true; with 1 use
				// the count before is 11, already unlocked, so it returns false.
				return timesUsedBeforeThisGame < m_unlockThreshold && timesUsedTotal >= m_unlockThreshold;
			}
		}
		return false;
    }
}
