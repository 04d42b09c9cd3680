/*
 * Shows the selected powerup on the loadout button, greyed out with a price while the powerup slot
 * is not owned. A click either buys the slot or opens the select panel. RefreshPowerupLoadout is
 * the central step: it runs on Initialize, Enable and purchase events, rewrites POWER_UP_ITEM in
 * the profile and saves it. Update polls the PurchaseManager state every frame and reacts to
 * purchase results. Slot ownership is judged from the first non-consumable item whose Id contains
 * "powerup.slot".
 */
using UnityEngine;
using System;
using Pelsatia;
using BellesWar;

/// <summary>
/// Controls the display of the currently selected powerup and the purchase of the powerup slot.
/// 
/// Resources/Scene/TitleScene/ShopButtonPanel
/// </summary>
public class PowerupButtonPanelLogic : PanelLogicBase {
    private const string NO_CONNECTION_TITLE = "Connection Error";
    private const string NO_CONNECTION_MESSAGE = "Shop could not be reached. Check your connection and try again.";
	
    /// <summary>
    /// The coin icon and price text are shown only while the slot is unowned and purchasing is
    /// enabled.
    /// </summary>
    [SerializeField] private UIButton m_powerupButton;		
    [SerializeField] private GameObject m_powerupCoinIcon;
    [SerializeField] private GameObject m_powerupPriceText;
	
	/// <summary>
	/// Holds the value of POWER_UP_ITEM as settled by the last refresh.
	/// </summary>
	private WeaponPowerup m_powerupItem;
	private UITexture m_powerupIcon;
	private GameObject m_dimmer;

	private Parameters m_parameters;

	public UIButton powerupButton { get { return m_powerupButton; } }

	public override void Initialize()
    {
		UIEventListener.Get(m_powerupButton.gameObject).onClick = WeaponLoadoutClicked;
		// Must be fetched before the refresh below, which sets this texture's colour and image.
		m_powerupIcon = m_powerupButton.gameObject.GetComponent< UITexture >();
			
		RefreshPowerupLoadout();

	}
	
	/// <summary>
	/// Re-reads the profile every time the panel is enabled, whatever the reason.
	/// </summary>
	public override void Enable(PanelEnabling reason)
    {
		RefreshPowerupLoadout();
	}
	
	private void Update() {
		PurchaseManagerState state = PurchaseManager.instance.GetCurrentState();
		
		switch(state) {
			// Both success states refresh, save and reset the state. Only a new purchase runs the
			// conversions; a restore skips them.
			case PurchaseManagerState.PURCHASE_SUCCESS:
			case PurchaseManagerState.PURCHASE_RESTORED_SUCCESS:
				if (state == PurchaseManagerState.PURCHASE_SUCCESS) {					
					// The order matters. Old boosts are first moved into primary and secondary,
					// and then all of those are folded into LAW_MANS_HAND. For example, old
					// offense 2 and old defense 1, with purchase adds of 3 and 3, give primary 5
					// and secondary 4. That becomes LAW_MANS_HAND 9, with both counts set to 0.
					ConvertToPrimarySecondaryPowerups();
					ConvertToLawMansHandPowerups();
				}
				RefreshPowerupLoadout ();
				ProfileManager.instance.Save();
				
				// Resetting to BASE stops this branch from running again on the next frame.
				PurchaseManager.instance.SetCurrentState(PurchaseManagerState.BASE);
				break;
			case PurchaseManagerState.BASE:
				if (!audioManager.IsPlaying(AudioFeature.MUSIC))
				{
					audioManager.Play (AudioClipGroupName.MUSIC_MENU);
				}
				break;
			// The state is not reset here, so the refresh repeats every frame while
			// PURCHASE_EQUIPPED lasts.
			case PurchaseManagerState.PURCHASE_EQUIPPED:
				RefreshPowerupLoadout ();
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Converts to "primary" "secondary" powerups. This is a total hack..
	/// </summary>
	private void ConvertToPrimarySecondaryPowerups() {
		// The old counts are read, zeroed, and then increased by each item's m_purchaseAdd. The
		// add is applied on every new purchase, even when the old counts are already 0.
		int oldPrimary = ProfileManager.instance.GetInt(ProfileEnum.OLD_OFFENSE_BOOSTS);
		int oldSecondary = ProfileManager.instance.GetInt(ProfileEnum.OLD_DEFENSE_BOOSTS);
		
		// set old powerups to zero
		ProfileManager.instance.SetInt(ProfileEnum.OLD_OFFENSE_BOOSTS, 0);
		ProfileManager.instance.SetInt(ProfileEnum.OLD_DEFENSE_BOOSTS, 0);
		
		int bonusPrimary = WeaponItemManager.instance.GetWeaponItem(WeaponPowerup.DOUBLE_ATTACK).m_purchaseAdd;
		int bonusSecondary = WeaponItemManager.instance.GetWeaponItem(WeaponPowerup.DOUBLE_DEFEND).m_purchaseAdd;
		
		ProfileManager.instance.SetInt(ProfileEnum.PRIMARY_POWER_UPS, oldPrimary + bonusPrimary);
		ProfileManager.instance.SetInt(ProfileEnum.SECONDARY_POWER_UPS, oldSecondary + bonusSecondary);
	}
	
	private void ConvertToLawMansHandPowerups() {
		// Counts of 0 or below are skipped and left as they are. LAW_MANS_HAND is overwritten with
		// the sum, not added to.
		int totalPowerups = 0;
		
		int primary = ProfileManager.instance.GetInt(ProfileEnum.PRIMARY_POWER_UPS);
		if (primary > 0) {
			totalPowerups += primary;
			ProfileManager.instance.SetInt(ProfileEnum.PRIMARY_POWER_UPS, 0);
		}
		
		int secondary = ProfileManager.instance.GetInt(ProfileEnum.SECONDARY_POWER_UPS);
		if (secondary > 0) {
			totalPowerups += secondary;
			ProfileManager.instance.SetInt(ProfileEnum.SECONDARY_POWER_UPS, 0);
		}
		
		ProfileManager.instance.SetInt(ProfileEnum.LAW_MANS_HAND, totalPowerups);
	}
	
	/// <summary>
	/// If the player has no powerup slot, prompt to purchase it. Otherwise open the
	/// powerup select panel.
	/// </summary>
	/// <param name='sender'>
	/// UIEventListener.OnClick event passed from return of input down OnHit event for UIButton.
	/// </param>
	public void WeaponLoadoutClicked(GameObject sender) {
		// Checks run in this order: the cheat bypass, then disabled purchasing, then the slot
		// lookup. A missing slot item shows the store-not-connected popup. An owned slot opens the
		// select panel; otherwise the slot is bought.
		if(AppManager.instance.cheats.forceUnlockPowerupSlot) {
			PanelManager.instance.Push("TitleScene/PowerupSelectPanel", UIAnchor.Side.Center, false);
		} else if(!PurchaseManager.isPurchasingEnabled) {
			PanelManager.instance.ShowNormalPopup(
				NO_CONNECTION_TITLE,
				NO_CONNECTION_MESSAGE,
				PopupButtonType.BACK);
		} else {
			PurchasableItem slotUnlockItem = GetPowerupPuchasableItem();
			if(slotUnlockItem != null) {
				if(PurchaseManager.instance.GetItemCount(slotUnlockItem) <= 0) {
					PurchasePowerupSlot(slotUnlockItem);
				} else {
					PanelManager.instance.Push("TitleScene/PowerupSelectPanel", UIAnchor.Side.Center, false);
				}
			} else {
				string title = ConfigManager.instance.m_stringData.m_storeNotConnectedTitleText;
                string message = ConfigManager.instance.m_stringData.m_storeNotConnectedDialogueText;
                
                PanelManager.instance.ShowNormalPopup(
                    title,
                    message,
                    PopupButtonType.BACK);
			}
		}
	}
	
	/// <summary>
	/// Starts the purchase of a powerup slot.
	/// </summary>
	/// <param name='powerupUnlockItem'>
	/// Powerup unlock purchasable item.
	/// </param>
	private void PurchasePowerupSlot(PurchasableItem powerupUnlockItem) {
		PurchaseManager.instance.BeginPurchase(powerupUnlockItem);
		// Shows the current state straight away; a later purchase success is picked up by Update.
		RefreshPowerupLoadout ();
	}
	
	private void SetPurchaseSuccessParams(WeaponPowerup powerupType, ProfileEnum target,
		UIButton focusedButton, UILabel focusedLabel)
    {
		// Replaces any earlier parameters with two entries stored under the keys "powerup" and
		// "target".
		m_parameters = new Parameters();
		m_parameters.Add<WeaponPowerup>("powerup", powerupType);
		m_parameters.Add<ProfileEnum>("target", target);
	}
	
	/// <summary>
	/// Starts the purchase of a power up.
	/// </summary>
	/// <param name='powerupItem'>
	/// Powerup purchasable item.
	/// </param>
	private void PurchasePowerupItem(PurchasableItem powerupItem) {
		PurchaseManager.instance.BeginPurchase(powerupItem);
	}
	
	/// <summary>
	/// Refreshes the picture on the power up button based on the selected powerup.
	/// </summary>
	private void RefreshPowerupLoadout() {
		// Cheat path: both counts are forced to 99. If nothing is selected (-1 or NONE), the
		// selection is set to 1.
		if(AppManager.instance.cheats.forceUnlockPowerupSlot) {
			NGUITools.SetActive(m_powerupCoinIcon, false);
			NGUITools.SetActive(m_powerupPriceText, false);
			m_powerupIcon.color = new Color(1f, 1f, 1f, 1f);
			ProfileManager.instance.SetInt(ProfileEnum.PRIMARY_POWER_UPS, 99);
			ProfileManager.instance.SetInt(ProfileEnum.SECONDARY_POWER_UPS, 99);
			int selectedPowerupType = ProfileManager.instance.GetInt(ProfileEnum.POWER_UP_ITEM);
			if(selectedPowerupType == -1
				|| selectedPowerupType == (int)WeaponPowerup.NONE) {
				ProfileManager.instance.SetInt(ProfileEnum.POWER_UP_ITEM, 1);
			}
		} else {
			int poweruUpPurchaseCount = 0;
			PurchasableItem powerupSlotUnlock = GetPowerupPuchasableItem();
			if(powerupSlotUnlock != null) {
				poweruUpPurchaseCount = PurchaseManager.instance.GetItemCount(powerupSlotUnlock);
			}
			
			bool isPurchasingEnabled = PurchaseManager.isPurchasingEnabled;
			// Without an owned slot, or with purchasing off, the icon is dimmed to a quarter grey
			// and the selection is cleared to -1. The price shows only if purchasing is enabled.
			if(poweruUpPurchaseCount <= 0 || !isPurchasingEnabled) {
				NGUITools.SetActive(m_powerupCoinIcon, isPurchasingEnabled);
				NGUITools.SetActive(m_powerupPriceText, isPurchasingEnabled);
				m_powerupIcon.color = new Color(0.25f, 0.25f, 0.25f, 1f);
				ProfileManager.instance.SetInt(ProfileEnum.POWER_UP_ITEM, -1);
			} else {
				NGUITools.SetActive(m_powerupCoinIcon, false);
				NGUITools.SetActive(m_powerupPriceText, false);
				m_powerupIcon.color = new Color(1f, 1f, 1f, 1f);
			}
		}
		
		// The selection falls back when counts run out. DOUBLE_ATTACK with no primary becomes
		// DOUBLE_DEFEND if any secondary remain, else NONE; defend works the other way round. Any
		// other value, including -1, picks attack and then defend, but only when the slot is
		// owned. For example, with the slot owned, selection -1, primary 0 and secondary 2, the
		// result is DOUBLE_DEFEND.
		int primaryCount = ProfileManager.instance.GetInt(ProfileEnum.PRIMARY_POWER_UPS);
		int secondaryCount = ProfileManager.instance.GetInt(ProfileEnum.SECONDARY_POWER_UPS);
		m_powerupItem = (WeaponPowerup)ProfileManager.instance.GetInt(ProfileEnum.POWER_UP_ITEM);
		
		// Check to make sure user has power ups to use, otherwise set to none.
		switch(m_powerupItem) {
			case WeaponPowerup.DOUBLE_ATTACK:
				if(primaryCount <= 0) {
					if(secondaryCount > 0) {
						ProfileManager.instance.SetInt(ProfileEnum.POWER_UP_ITEM,
							(int)WeaponPowerup.DOUBLE_DEFEND);
						m_powerupItem = WeaponPowerup.DOUBLE_DEFEND;
					} else {
						ProfileManager.instance.SetInt(ProfileEnum.POWER_UP_ITEM,
							(int)WeaponPowerup.NONE);
						m_powerupItem = WeaponPowerup.NONE;
					}
				}
				break;
			case WeaponPowerup.DOUBLE_DEFEND:
				if(secondaryCount <= 0) {
					if(primaryCount > 0) {
						ProfileManager.instance.SetInt(ProfileEnum.POWER_UP_ITEM,
							(int)WeaponPowerup.DOUBLE_ATTACK);
						m_powerupItem = WeaponPowerup.DOUBLE_ATTACK;
					} else {
						ProfileManager.instance.SetInt(ProfileEnum.POWER_UP_ITEM,
							(int)WeaponPowerup.NONE);
						m_powerupItem = WeaponPowerup.NONE;
					}
				}
				break;
			default:
				PurchasableItem unlockPowerupSlotItem = GetPowerupPuchasableItem();
				if(unlockPowerupSlotItem != null &&
					PurchaseManager.instance.GetItemCount(unlockPowerupSlotItem) > 0) {
					if(primaryCount > 0) {
						ProfileManager.instance.SetInt(ProfileEnum.POWER_UP_ITEM,
							(int)WeaponPowerup.DOUBLE_ATTACK);
						m_powerupItem = WeaponPowerup.DOUBLE_ATTACK;
					} else if(secondaryCount > 0) {
						ProfileManager.instance.SetInt(ProfileEnum.POWER_UP_ITEM,
							(int)WeaponPowerup.DOUBLE_DEFEND);
						m_powerupItem = WeaponPowerup.DOUBLE_DEFEND;
					}
				}
				break;
		}
		
		PowerupWeaponItem powerupWeaponItem = WeaponItemManager.instance.GetWeaponItem(m_powerupItem);
		// A value with no matching weapon item, such as NONE or -1, clears the icon texture.
		if(powerupWeaponItem != null) {
			m_powerupIcon.mainTexture = powerupWeaponItem.m_loadoutTexture;
		} else {
			m_powerupIcon.mainTexture = null;
		}
		
		Debug.Log("Powerup " + m_powerupItem.ToString());
		
		// Saved on every refresh, because this method may have rewritten POWER_UP_ITEM and the
		// powerup counts.
		ProfileManager.instance.Save();
	}
	
	/// <summary>
	/// Returns the first item whose Id contains the substring, or null when none does. Callers
	/// treat null as the store being unreachable.
	/// </summary>
	private PurchasableItem GetPowerupPuchasableItem() {
		PurchasableItem[] items = PurchaseManager.instance.GetNonConsumablePurchasableItems();
		
		foreach(PurchasableItem item in items) {
			if(item.Id.Contains("powerup.slot")) {
				return item;
			}
		}
		
		return null;
	}
	
}
