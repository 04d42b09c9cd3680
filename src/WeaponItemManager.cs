/*
 * Holds the single live registry of weapon, defence and power-up definitions. It loads them from
 * config, keys them by id and answers lookups from loadouts and items. WeaponItem reads its
 * m_unlockState to override unlock results. After a game it gathers the items whose unlock counter
 * crossed its threshold into a stack, which callers drain with the Get and Peek methods; the stack
 * is rebuilt whenever it has been reset to null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BellesWar;
using Pelsatia;

public class WeaponItemManager : MonoBehaviour
{
    private static WeaponItemManager s_instance = null;
    public static WeaponItemManager instance
    {
        get { return s_instance; }
    }

    private WeaponItemConfig m_data;
    /// <summary>
    /// Awake leaves this as an empty stack, not null, so the first Get or Peek only rebuilds it
    /// after a reset or after finding it empty.
    /// </summary>
    private Stack<WeaponItem> m_unlockedWeapons;

    private Dictionary<PrimaryWeapon, AttackWeaponItem> m_primaryWeapons;
    private Dictionary<SecondaryWeapon, DefendWeaponItem> m_secondaryWeapons;
    private Dictionary<WeaponPowerup, PowerupWeaponItem> m_powerUps;

    /// <summary>
    /// DEFAULT uses profile counters; LOCKED and UNLOCKED override the counters for every item.
    /// </summary>
    [HideInInspector]
    public WeaponUnlockState m_unlockState = WeaponUnlockState.DEFAULT;

    void Awake()
    {
        // A second manager destroys its own GameObject and returns before loading anything, so the
        // first instance keeps the data.
        if (s_instance == null)
        {
            s_instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        m_data = AppManager.instance.LoadPrefabResource<WeaponItemConfig>(WeaponItemConfig.AssetInfo());
        m_unlockedWeapons = new Stack<WeaponItem>();
        m_primaryWeapons = new Dictionary<PrimaryWeapon, AttackWeaponItem>();
        m_secondaryWeapons = new Dictionary<SecondaryWeapon, DefendWeaponItem>();
        m_powerUps = new Dictionary<WeaponPowerup, PowerupWeaponItem>();

		
		AttackWeaponItem[] attackItems = m_data.m_attackWeaponItems;
		DefendWeaponItem[] defendItems = m_data.m_defendWeaponItems;
		PowerupWeaponItem[] powerupItems = m_data.m_powerupWeaponItems;
		// Dictionary.Add throws on a repeated id, so each id may appear only once in each config
		// array.
		foreach(AttackWeaponItem item in attackItems)
		{
		    m_primaryWeapons.Add(item.m_id, item);
		}

		foreach(DefendWeaponItem item in defendItems)
		{
		    m_secondaryWeapons.Add(item.m_id, item);
		}

		foreach(PowerupWeaponItem item in powerupItems)
		{
		    m_powerUps.Add(item.m_id, item);
		}
    }

    void Start()
    {
        PrimaryWeapon primary = (PrimaryWeapon)ProfileManager.instance.GetInt(ProfileEnum.PRIMARY_WEAPON);
        SecondaryWeapon secondary = (SecondaryWeapon)ProfileManager.instance.GetInt(ProfileEnum.SECONDARY_WEAPON);

        // Every start overwrites the stored primary and secondary with GUN and KNIFE, so
        // profile-built loadouts always begin from those two.
        if (primary != PrimaryWeapon.GUN)
        {
            ProfileManager.instance.SetInt(ProfileEnum.PRIMARY_WEAPON, (int)PrimaryWeapon.GUN);
        }
        if (secondary != SecondaryWeapon.KNIFE)
        {
            ProfileManager.instance.SetInt(ProfileEnum.SECONDARY_WEAPON, (int)SecondaryWeapon.KNIFE);
        }
    }

    public AttackWeaponItem GetWeaponItem(PrimaryWeapon id)
	{
	    // Returns null for any id that is not in the config; the loadout getters turn a null item
	    // into NULL, NONE or zero.
	    if(m_primaryWeapons != null && m_primaryWeapons.ContainsKey(id))
	    {
	       return m_primaryWeapons[id];
	    }
	    return null;
	}

	public DefendWeaponItem GetWeaponItem(SecondaryWeapon id)
	{
	    if(m_secondaryWeapons != null && m_secondaryWeapons.ContainsKey(id))
	    {
	       return m_secondaryWeapons[id];
	    }
	    return null;
	}

	public PowerupWeaponItem GetWeaponItem(WeaponPowerup id)
	{
	    if(m_powerUps != null && m_powerUps.ContainsKey(id))
	    {
	       return m_powerUps[id];
	    }
	    return null;
	}
    
    public PowerupWeaponItem GetPowerupByStoreId(string storeId)
    {
	    if(m_powerUps != null)
	    {        
            // Returns the first item with a matching store id in dictionary order, or null if none
            // matches.
            foreach(PowerupWeaponItem item in m_powerUps.Values)
            {
                if(item.m_storeId == storeId)
                {
                    return item;
                }
            }
        }
        return null;
    }

    public void PopulateWeaponsUnlockedThisGame(CoreInterface coreInterface)
    {
        m_unlockedWeapons = new Stack<WeaponItem>();

        // Primaries are pushed before secondaries, so Pop returns the secondary unlocks first.
        foreach (KeyValuePair<PrimaryWeapon, AttackWeaponItem> primaryWeapon in m_primaryWeapons)
        {
            if (primaryWeapon.Value.WasUnlockedThisGame(coreInterface))
            {
                m_unlockedWeapons.Push(primaryWeapon.Value);
            }
        }

        foreach (KeyValuePair<SecondaryWeapon, DefendWeaponItem> secondaryWeapon in m_secondaryWeapons)
        {
            if (secondaryWeapon.Value.WasUnlockedThisGame(coreInterface))
            {
                m_unlockedWeapons.Push(secondaryWeapon.Value);
            }
        }
    }

    public void ResetWeaponsUnlockedThisGame()
    {
        m_unlockedWeapons = null;
    }

    public WeaponItem GetNextWeaponUnlockedThisGame(CoreInterface coreInterface)
    {
        if(m_unlockedWeapons == null)
        {
            PopulateWeaponsUnlockedThisGame(coreInterface);
        }
        // Once the stack is empty it is reset to null and null is returned. The next call then
        // rebuilds it from the current counters and can return the same items again.
        if(m_unlockedWeapons.Count > 0)
        {
            return m_unlockedWeapons.Pop();
        }
        
        ResetWeaponsUnlockedThisGame();
        return null;
    }

    public WeaponItem PeekNextWeaponUnlockedThisGame(CoreInterface coreInterface)
    {
        if(m_unlockedWeapons == null)
        {
            PopulateWeaponsUnlockedThisGame(coreInterface);
        }
        if(m_unlockedWeapons.Count > 0)
        {
            // Unlike Get, this leaves the item on the stack.
            return m_unlockedWeapons.Peek();
        }
        
        ResetWeaponsUnlockedThisGame();
        return null;
    }
}
