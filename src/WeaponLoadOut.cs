/*
 * Bundles one side's primary, secondary, power-up and deck for a match. A loadout is filled from
 * the saved profile, set to fixed AI choices, or rebuilt from a Parameters set written by
 * AddLoadOutParameters; both sides use the same keys and enum names. Items are looked up in
 * WeaponItemManager, so that manager must exist first. Any id it lacks leaves a null item, which
 * the getters report as NULL, NONE or zero. Counts and cooldowns come from the weapon item,
 * adjusted by a matching double-attack or double-defend power-up.
 */
using UnityEngine;
using BellesWar;
using System;
using Deck = BellesWar.DeckManager.Deck;
using Pelsatia;

/*
 * Weapon container class
 * Holds access to weapon managed by the Weapon Item Manager
 */ 
public class WeaponLoadOut
{
    public enum InitMethod {PROFILE, AI};
    
    /// <summary>
    /// AddLoadOutParameters and the Parameters constructor must use the same keys.
    /// </summary>
    private const string PARAMETER_ATTACK = "loadAttack";
    private const string PARAMETER_DEFEND = "loadDefend";
    private const string PARAMETER_POWERUP = "loadPowerUp";
    private const string PARAMETER_DECK = "loadDeck";
    
    public WeaponLoadOut (InitMethod method)
    {
        switch (method) 
        {
            case InitMethod.PROFILE:
                ReadProfile();
                break;
            case InitMethod.AI:
                SetAi();
                break;
            // Only reached when method holds a value outside its two named members.
            default:
                SetEmpty();
                break;
        }
    }

    public WeaponLoadOut(Parameters parameters)
    {
        PrimaryWeapon primary = PrimaryWeapon.NULL;
        // A missing key is only logged. The lookup still runs, and an unknown id gives a null
        // item.
        if (!parameters.GetEnum<PrimaryWeapon>(PARAMETER_ATTACK, out primary, PrimaryWeapon.NULL) )
        {
            Debug.LogError("WeaponLoadOut missing attack: [" + parameters.ToData() + "]");
        }
        m_primary = WeaponItemManager.instance.GetWeaponItem(primary);

        SecondaryWeapon secondary = SecondaryWeapon.NULL;
        if (!parameters.GetEnum<SecondaryWeapon>(PARAMETER_DEFEND, out secondary, SecondaryWeapon.NULL) )
        {
            Debug.LogError("WeaponLoadOut missing defend: [" + parameters.ToData() + "]");
        }
        m_secondary = WeaponItemManager.instance.GetWeaponItem(secondary);

        WeaponPowerup powerup = WeaponPowerup.LOCKED;
        // The fallback passed here is NONE, while ReadProfile falls back to LOCKED.
        if (!parameters.GetEnum<WeaponPowerup>(PARAMETER_POWERUP, out powerup, WeaponPowerup.NONE) )
        {
            Debug.LogError("WeaponLoadOut missing powerup: [" + parameters.ToData() + "]");
        }
        m_powerup = WeaponItemManager.instance.GetWeaponItem(powerup);
		
		string deckName = string.Empty;
		if(!parameters.GetString(PARAMETER_DECK, out deckName, string.Empty) )
		{
			Debug.LogError("WeaponLoadOut missing deck: [" + parameters.ToData() + "]");
		}
		// An unknown deck name leaves m_deck as whatever GetDeck returns; currentDeck substitutes
		// the default deck when that is null.
		m_deck = AppManagerBase<DeckManager>.instance.GetDeck(deckName);
    }

    public PrimaryWeapon currentPrimary
    {
        get { return (m_primary != null)?m_primary.m_id:PrimaryWeapon.NULL; }
    }

    public int initialPrimaryCount
    {
        // Example: a count of 5 with DOUBLE_ATTACK and an attack multiplier of 2 gives 10. Without
        // that power-up the multiplier is 1, so the result is 5.
        get { return primaryCount * primaryMultiplier; }
    }

    public int primaryCooldown
    {
        get
        {
            if (m_primary != null)
            {
                int value = m_primary.m_cooldown;
                // Only DOUBLE_ATTACK changes the attack cooldown. Example with base 4 and modifier
                // 2: INCREMENTAL gives 6, MULTIPLIER gives 8 and SET gives 2; any other modifier
                // type leaves 4.
                if (m_powerup != null && m_powerup.m_id == WeaponPowerup.DOUBLE_ATTACK)
                {
                    switch (m_powerup.m_cooldownModifierType)
                    {
                        case CooldownModifierType.INCREMENTAL:
                            value += m_powerup.m_cooldownModifier;
                            break;
                        case CooldownModifierType.MULTIPLIER:
                            value *= m_powerup.m_cooldownModifier;
                            break;
                        case CooldownModifierType.SET:
                            value = m_powerup.m_cooldownModifier;
                            break;
                    }
                }
                return value;
            }
            return 0;
        }
    }

    public ProfileEnum primaryUsedProfileId
    {
        // WeaponItem.WasUnlockedThisGame compares this counter with an item's unlock counter to
        // tell whether this game's uses count toward that item.
        get { return (m_primary != null)?m_primary.m_usedProfileId:ProfileEnum.NONE; }
    }

    public ProfileEnum primaryBeatProfileId
    {
        get { return (m_primary != null)?m_primary.m_beatProfileId:ProfileEnum.NONE; }
    }

    public ProfileEnum primaryUnlockProfileId
    {
        get { return (m_primary != null)?m_primary.m_unlockProfileId:ProfileEnum.NONE; }
    }
    
    public SecondaryWeapon currentSecondary
    {
        get { return (m_secondary != null)?m_secondary.m_id:SecondaryWeapon.NULL; }
    }
        
    public int initialSecondaryCount
    {
        get { return secondaryCount * secondaryMultiplier; }
    }

    public int secondaryCooldown
    {
        get
        {
            if (m_secondary != null)
            {
                int value = m_secondary.m_cooldown;
                // Mirrors primaryCooldown, but only DOUBLE_DEFEND changes the defend cooldown.
                if (m_powerup != null && m_powerup.m_id == WeaponPowerup.DOUBLE_DEFEND)
                {
                    switch (m_powerup.m_cooldownModifierType)
                    {
                        case CooldownModifierType.INCREMENTAL:
                            value += m_powerup.m_cooldownModifier;
                            break;
                        case CooldownModifierType.MULTIPLIER:
                            value *= m_powerup.m_cooldownModifier;
                            break;
                        case CooldownModifierType.SET:
                            value = m_powerup.m_cooldownModifier;
                            break;
                    }
                }
                return value;
            }
            return 0;
        }
    }

    public ProfileEnum secondaryUsedProfileId
    {
        get { return (m_secondary != null)?m_secondary.m_usedProfileId:ProfileEnum.NONE; }
    }

    public ProfileEnum secondaryBeatProfileId
    {
        get { return (m_secondary != null)?m_secondary.m_beatProfileId:ProfileEnum.NONE; }
    }

    public ProfileEnum secondaryUnlockProfileId
    {
        get { return (m_secondary != null)?m_secondary.m_unlockProfileId:ProfileEnum.NONE; }
    }

    public WeaponPowerup currentPowerup
    {
        get { return (m_powerup != null)?m_powerup.m_id:WeaponPowerup.NONE; }
    }
	
	public Deck currentDeck
	{
		// Falls back to the deck manager's default deck, so callers such as AddLoadOutParameters
		// can read its config without checking m_deck.
		get { return (m_deck != null) ? m_deck : AppManagerBase<DeckManager>.instance.defaultDeck; }
	}

    public void DecrementPowerup()
    {
		if(m_powerup != null)
		{
        	// Removes one from the saved owned count of the equipped power-up and saves the
        	// profile.
        	m_powerup.PowerupUsed();
		}
		else
		{
			Debug.LogError("WeaponLoadOut decrementing missing power up");
		}
    }

    int primaryCount
    {
        get { return (m_primary != null)?m_primary.m_count:0; }
    }

    int secondaryCount
    {
        get { return (m_secondary != null)?m_secondary.m_count:0; }
    }

    int primaryMultiplier
    {
        // A multiplier of 0 or below is ignored and 1 is used, so a power-up with no multiplier
        // set leaves the count unchanged.
        get { return (m_powerup != null && m_powerup.m_id == WeaponPowerup.DOUBLE_ATTACK && m_powerup.m_attackMultiplier > 0)?m_powerup.m_attackMultiplier:1; }
    }

    int secondaryMultiplier    
    {
        get { return (m_powerup != null && m_powerup.m_id == WeaponPowerup.DOUBLE_DEFEND && m_powerup.m_defendMultiplier > 0)?m_powerup.m_defendMultiplier:1; }
    }
    
	public Parameters AddLoadOutParameters(Parameters parameters)
    {
        // Enum values are written by name, and the Parameters constructor parses them back with
        // GetEnum.
        parameters.AddString(PARAMETER_ATTACK, currentPrimary.ToString());
        parameters.AddString(PARAMETER_DEFEND, currentSecondary.ToString());
        parameters.AddString(PARAMETER_POWERUP, currentPowerup.ToString());
		// The deck is written by its config name, which the Parameters constructor passes to
		// DeckManager.GetDeck.
		parameters.AddString(PARAMETER_DECK, currentDeck.config.m_info.m_name);
		return parameters;
    }
    
    void ReadProfile()
    {
        int primaryInt = ProfileManager.instance.GetInt(ProfileEnum.PRIMARY_WEAPON);
        PrimaryWeapon primaryId = PrimaryWeapon.NULL;
        // Enum.IsDefined rejects stored integers with no matching member, so an out-of-range
        // profile value falls back to NULL instead of being cast.
        if (Enum.IsDefined(typeof(PrimaryWeapon), primaryInt))
        {
            primaryId = (PrimaryWeapon)primaryInt;
        }
        else
        {
            Debug.LogError("WeaponLoadOut default NULL for invalid profile attack: " + primaryInt);
        }
        m_primary = WeaponItemManager.instance.GetWeaponItem(primaryId);
        
        int secondaryInt = ProfileManager.instance.GetInt(ProfileEnum.SECONDARY_WEAPON);
        SecondaryWeapon secondaryId = SecondaryWeapon.NULL;
        if (Enum.IsDefined(typeof(SecondaryWeapon), secondaryInt))
        {
            secondaryId = (SecondaryWeapon)secondaryInt;
        }
        else
        {
            Debug.LogError("WeaponLoadOut default NULL for invalid profile defend: " + secondaryInt);
        }
        m_secondary = WeaponItemManager.instance.GetWeaponItem(secondaryId);
        
        int powerupInt = ProfileManager.instance.GetInt(ProfileEnum.POWER_UP_ITEM);
        // LOCKED is the fallback here, and it yields a null item unless the config defines a
        // power-up with that id.
        WeaponPowerup powerupId = WeaponPowerup.LOCKED;
        if (Enum.IsDefined(typeof(WeaponPowerup), powerupInt))
        {
            powerupId = (WeaponPowerup)powerupInt;
        }
        else
        {
            Debug.LogError("WeaponLoadOut default LOCK for invalid profile powerup: " + powerupInt);
        }
        m_powerup = WeaponItemManager.instance.GetWeaponItem(powerupId);
		
		// Uses the deck currently selected in the deck manager.
		m_deck = AppManagerBase<DeckManager>.instance.currentDeck;
    }

    void SetAi ()
    {
        // AI opponents always get the gun, the knife, no power-up and a random AI deck.
        m_primary = WeaponItemManager.instance.GetWeaponItem(PrimaryWeapon.GUN);
        m_secondary = WeaponItemManager.instance.GetWeaponItem(SecondaryWeapon.KNIFE);
        m_powerup = WeaponItemManager.instance.GetWeaponItem(WeaponPowerup.NONE);
		m_deck = AppManagerBase<DeckManager>.instance.RandomAiDeck();
    }

    void SetEmpty()
    {
        m_primary = WeaponItemManager.instance.GetWeaponItem(PrimaryWeapon.NULL);
        m_secondary = WeaponItemManager.instance.GetWeaponItem(SecondaryWeapon.NULL);
        m_powerup = WeaponItemManager.instance.GetWeaponItem(WeaponPowerup.LOCKED);
		m_deck = AppManagerBase<DeckManager>.instance.defaultDeck;
    }
    
    /// <summary>
    /// Each of these may be null when its id is absent from the config, and every getter above
    /// checks for that.
    /// </summary>
    private AttackWeaponItem m_primary;
    private DefendWeaponItem m_secondary;
    private PowerupWeaponItem m_powerup;
	private Deck m_deck;
}
