/*
 * Shared base for all weapon kinds. Unlock progress and unlocked status come from a profile
 * counter measured against m_unlockThreshold, unless the manager's m_unlockState forces every item
 * to be locked or unlocked.
 */
using UnityEngine;
using Pelsatia;
using BellesWar;

[System.Serializable]
public abstract class WeaponItem
{
    public string m_weaponName;
    public string m_weaponDescription;
    public string m_unlockDescription;
    public ProfileEnum m_unlockProfileId;
    public int m_unlockThreshold;
	public Texture2D m_weaponTexture;
	public Texture2D m_loadoutTexture;
    public virtual int GetUnlockProgress()
    {
        WeaponUnlockState state = WeaponItemManager.instance.m_unlockState;
        switch (state)
        {
            case WeaponUnlockState.DEFAULT:
                if(m_unlockProfileId != ProfileEnum.NONE)
                {
                    // Example in the DEFAULT state: a counter of 7 with threshold 10 returns 7.
                    // Items with no unlock counter always report 0.
                    return ProfileManager.instance.GetInt(m_unlockProfileId);
                }
                return 0;
            case WeaponUnlockState.FORCE_LOCKED:
                return 0;
            case WeaponUnlockState.FORCE_UNLOCKED:
            default:
                return m_unlockThreshold;
        }
    }

    public virtual bool IsUnlocked()
    {
        WeaponUnlockState state = WeaponItemManager.instance.m_unlockState;
        switch (state)
        {
            case WeaponUnlockState.DEFAULT:
                // With no unlock counter, progress is 0, so such an item counts as unlocked only
                // when its threshold is 0 or less.
                return GetUnlockProgress() >= m_unlockThreshold;
            case WeaponUnlockState.FORCE_LOCKED:
                return false;
            case WeaponUnlockState.FORCE_UNLOCKED:
            default:
                return true;
        }
    }

    public abstract bool WasUnlockedThisGame(CoreInterface coreInterface);

	public AudioClip[] m_selectAudioClips;
	public AudioClip[] m_selectAudioClipsForZero;
}
