/*
 * Defines a power-up's attack and defend multipliers and its cooldown change, and keeps its owned
 * count in the profile. Purchases add m_purchaseAdd, each use removes one, and every change is
 * saved at once.
 */
using UnityEngine;
using Pelsatia;
using BellesWar;

[System.Serializable]
public class PowerupWeaponItem : WeaponItem
{
    public WeaponPowerup m_id;
    public int m_attackMultiplier;
    public int m_defendMultiplier;
    public int m_cooldownModifier = 0;
    public CooldownModifierType m_cooldownModifierType;

    public string m_storeId;
    public int m_purchaseAdd = 0;

    public ProfileEnum m_countProfileId;
    
    public void PurchaseMade()
    {
        int count = ProfileManager.instance.GetInt(m_countProfileId);
        count += m_purchaseAdd;
        ProfileManager.instance.SetInt(m_countProfileId, count);
        ProfileManager.instance.Save();
    }

    public void PowerupUsed()
    {
        if(m_countProfileId != ProfileEnum.NONE)
        {
            int count = ProfileManager.instance.GetInt(m_countProfileId);
            // The count never goes below zero, so a use with none owned leaves it at 0.
            count = Mathf.Max(count -= 1, 0);
            ProfileManager.instance.SetInt(m_countProfileId, count);
            ProfileManager.instance.Save();
        }
    }
    public override bool WasUnlockedThisGame(CoreInterface coreInterface)
    {
		// Power-ups are never reported as unlocked during a game.
		return false;
    }
}
