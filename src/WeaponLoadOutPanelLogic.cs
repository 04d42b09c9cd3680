/*
 * Drives a loadout panel showing the attack weapon, defend weapon and power-up before a match
 * starts. Initialize finds the child buttons, icons and labels by name and attaches a back-button
 * panel. Activate re-reads the saved choices from the profile, corrects any that are locked or out
 * of charges, updates the icons and the power-up lock display, and saves. The accept button either
 * opens the connect panel or, when networking is disabled, starts loading an AI match;
 * Uninitialize detaches the back-button panel.
 */
using BellesWar;
using System;
using Pelsatia;
using UnityEngine;

public class WeaponLoadOutPanelLogic : PanelLogicBase {
    const string ATTACK_BUTTON = "AttackButton";
    const string DEFEND_BUTTON = "DefendButton";
    const string POWER_UP_BUTTON = "PowerUpButton";
    const string POWER_UP_TEXT = "Power-up is {0}";
    const string NO_CONNECTION_TITLE = "Connection Error";
    const string NO_CONNECTION_MESSAGE = "Shop could not be reached. Check your connection and try again.";

    // Base objects
    private TitleSceneController m_sceneController;
    private GameObject m_backBtnPanel;
    private UIButton m_attackButton, m_defendButton, m_powerupButton;
    private UIButton m_goButton;
    private PrimaryWeapon m_attackWeapon;
    private SecondaryWeapon m_defendWeapon;
    private WeaponPowerup m_powerupItem;
    private UITexture m_attackIcon, m_defendIcon, m_powerupIcon;
    private GameObject m_powerupCoinObject, m_powerupPriceObject;
    private UILabel m_powerupLockStateLabel;

    /// <summary>
    /// Each child must exist under the name used here, or the chained GetComponent throws; the
    /// label lookup must come before RefreshPowerupLoadout, whose guard checks it.
    /// </summary>
    public override void Initialize() {
        LoadAssetBundleTextures();

        m_sceneController = GameObject.Find("SceneController").GetComponent<TitleSceneController>();
        m_backBtnPanel = Attach("TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
        m_backBtnPanel.GetComponent<BackButtonPanelLogic>().confirmationEvent += OnBackClicked;

        m_attackButton = transform.Find(ATTACK_BUTTON).GetComponent<UIButton>();
        m_defendButton = transform.Find(DEFEND_BUTTON).GetComponent<UIButton>();
        m_powerupButton = transform.Find(POWER_UP_BUTTON).GetComponent<UIButton>();

        m_goButton = transform.Find("AcceptButton").GetComponent<UIButton>();
        UIEventListener.Get(m_goButton.gameObject).onClick = GoClicked;

        m_attackIcon = m_attackButton.gameObject.transform.Find("Icon").gameObject.GetComponent<UITexture>();
        m_defendIcon = m_defendButton.gameObject.transform.Find("Icon").gameObject.GetComponent<UITexture>();
        m_powerupIcon = m_powerupButton.gameObject.transform.Find("Icon").gameObject.GetComponent<UITexture>();

        m_powerupLockStateLabel = m_powerupButton.transform.Find("UnlockStatusLabel").GetComponent<UILabel>();
        m_powerupCoinObject = m_powerupButton.transform.Find("PriceIcon").gameObject;
        m_powerupPriceObject = m_powerupButton.transform.Find("PriceLabel").gameObject;

        RefreshPowerupLoadout();
    }

    /// <summary>
    /// Weapons are refreshed only here, not in Initialize, so the attack and defend icons stay
    /// unset until the panel is activated.
    /// </summary>
    public override void Activate(PanelActivation reason) {
        RefreshWeaponLoadout();
        RefreshPowerupLoadout();
    }

    void Update() {
    }

    /// <summary>
    /// The analytics setup event is sent only while GetPlays reports fewer than 1 play.
    /// </summary>
    private void GoClicked(GameObject sender) {
        if (coreInterface.GetPlays() < 1) {
            AnalyticsManager.instance.AppFlowGameSetup();
        }

        audioManager.Stop(AudioFeature.MUSIC);
        // With networking available, a connect panel is pushed on top of this one; otherwise the
        // loading state switches straight to an AI opponent.
        if (!networkConnectInterface.disabled) {
            audioManager.Play(AudioClipGroupName.VO_SFX_HORSE_GALLOP);
            PanelManager.instance.Push("TitleScene/CenterConnectPanel", UIAnchor.Side.Center, true);
        } else {
            m_sceneController.loadingState.SetState(GameOpponent.Style.AI);
        }
    }

    /// <summary>
    /// The refresh runs right after BeginPurchase returns, so it reflects the item count at that
    /// moment.
    /// </summary>
    private void PurchasePowerupSlot(PurchasableItem powerupUnlockItem) {
        PurchaseManager.instance.BeginPurchase(powerupUnlockItem);
        RefreshPowerupLoadout();
    }

    /// <summary>
    /// If Initialize has not yet found the lock label, this logs a warning and changes nothing.
    /// </summary>
    private void RefreshPowerupLoadout() {

        // Powerup menu logic
        if (m_powerupLockStateLabel != null) {

            // The cheat forces the slot open and sets both power-up counts to 99, and a saved
            // choice of -1 or 0 becomes item 1; with both counts at 99, the switch below never
            // clears a DOUBLE_ATTACK or DOUBLE_DEFEND choice.
            if (AppManager.instance.cheats.forceUnlockPowerupSlot) {
                m_powerupLockStateLabel.text = string.Format(POWER_UP_TEXT, "unlocked");
                NGUITools.SetActive(m_powerupCoinObject, false);
                NGUITools.SetActive(m_powerupPriceObject, false);
                m_powerupIcon.color = new Color(1f, 1f, 1f, 1f);
                ProfileManager.instance.SetInt(ProfileEnum.PRIMARY_POWER_UPS, 99);
                ProfileManager.instance.SetInt(ProfileEnum.SECONDARY_POWER_UPS, 99);

                var selectedItemIndex = ProfileManager.instance.GetInt(ProfileEnum.POWER_UP_ITEM);
                if (selectedItemIndex == -1 || selectedItemIndex == 0) {
                    ProfileManager.instance.SetInt(ProfileEnum.POWER_UP_ITEM, 1);
                }
            }
            else {
                var itemCount = 0;
                var purchasableItem = GetPowerupPuchasableItem();
                if (purchasableItem != null) {
                    itemCount = PurchaseManager.instance.GetItemCount(purchasableItem);
                }

                var purchasingEnabled = PurchaseManager.isPurchasingEnabled;
                // Locked when the unlock item is not owned (a missing shop item counts as zero) or
                // purchasing is off: "locked" shows the coin and price, "unavailable" hides them,
                // the icon is dimmed to a quarter brightness, and the saved choice is cleared to
                // -1.
                if (itemCount <= 0 || !purchasingEnabled) {
                    string lockText = purchasingEnabled ? "locked" : "unavailable";

                    m_powerupLockStateLabel.text = string.Format(POWER_UP_TEXT, lockText);
                    NGUITools.SetActive(m_powerupCoinObject, purchasingEnabled);
                    NGUITools.SetActive(m_powerupPriceObject, purchasingEnabled);
                    m_powerupIcon.color = new Color(0.25f, 0.25f, 0.25f, 1f);
                    ProfileManager.instance.SetInt(ProfileEnum.POWER_UP_ITEM, -1);
                }
                else {
                    m_powerupLockStateLabel.text = string.Format(POWER_UP_TEXT, "unlocked");
                    NGUITools.SetActive(m_powerupCoinObject, false);
                    NGUITools.SetActive(m_powerupPriceObject, false);
                    m_powerupIcon.color = new Color(1f, 1f, 1f, 1f);
                }
            }

            // The switch moves the choice to whichever power-up still has charges: for example,
            // DOUBLE_ATTACK with 0 attack and 3 defend charges becomes DOUBLE_DEFEND, and with 0
            // of both it becomes NONE.
            var attackAmount = ProfileManager.instance.GetInt(ProfileEnum.PRIMARY_POWER_UPS);
            var defendAmount = ProfileManager.instance.GetInt(ProfileEnum.SECONDARY_POWER_UPS);
            m_powerupItem = (WeaponPowerup)ProfileManager.instance.GetInt(ProfileEnum.POWER_UP_ITEM);

            switch (m_powerupItem) {
                case WeaponPowerup.DOUBLE_ATTACK:
                    if (attackAmount <= 0) {
                        if (defendAmount > 0) {
                            ProfileManager.instance.SetInt(ProfileEnum.POWER_UP_ITEM, (int)WeaponPowerup.DOUBLE_DEFEND);
                            m_powerupItem = WeaponPowerup.DOUBLE_DEFEND;
                        }
                        else {
                            ProfileManager.instance.SetInt(ProfileEnum.POWER_UP_ITEM, (int)WeaponPowerup.NONE);
                            m_powerupItem = WeaponPowerup.NONE;
                        }
                    }
                    break;
                case WeaponPowerup.DOUBLE_DEFEND:
                    if (defendAmount <= 0) {
                        if (attackAmount > 0) {
                            ProfileManager.instance.SetInt(ProfileEnum.POWER_UP_ITEM, (int)WeaponPowerup.DOUBLE_ATTACK);
                            m_powerupItem = WeaponPowerup.DOUBLE_ATTACK;
                        }
                        else {
                            ProfileManager.instance.SetInt(ProfileEnum.POWER_UP_ITEM, (int)WeaponPowerup.NONE);
                            m_powerupItem = WeaponPowerup.NONE;
                        }
                    }
                    break;
                // Any other value, including NONE and the -1 written above, picks a power-up only
                // when the unlock item is owned, preferring attack charges over defend; otherwise
                // the value is left as it is.
                default:
                    var purchaseManager = PurchaseManager.instance;
                    var powerupItem = GetPowerupPuchasableItem();
                    if (powerupItem != null && purchaseManager.GetItemCount(powerupItem) > 0) {
                        if (attackAmount > 0) {
                            ProfileManager.instance.SetInt(ProfileEnum.POWER_UP_ITEM, (int)WeaponPowerup.DOUBLE_ATTACK);
                            m_powerupItem = WeaponPowerup.DOUBLE_ATTACK;
                        }
                        else if (defendAmount > 0) {
                            ProfileManager.instance.SetInt(ProfileEnum.POWER_UP_ITEM, (int)WeaponPowerup.DOUBLE_DEFEND);
                            m_powerupItem = WeaponPowerup.DOUBLE_DEFEND;
                        }
                    }
                    break;
            }

            // The icon texture is cleared when the chosen value does not map to a
            // PowerupWeaponItem.
            var powerupWeapon = WeaponItemManager.instance.GetWeaponItem(m_powerupItem) as PowerupWeaponItem;
            m_powerupIcon.mainTexture = (powerupWeapon != null) ? powerupWeapon.m_loadoutTexture : null;
            Debug.Log("Powerup " + m_powerupItem.ToString());

            // Save persists the corrections made above as well as any cheat values.
            ProfileManager.instance.Save();
        } else {
            Debug.LogWarning("m_powerupLockStateLabel hasn't been initialized yet!");
        }
    }

    /// <summary>
    /// A saved weapon that is not unlocked is reset to GUN or KNIFE in the profile, and that
    /// fallback's texture is shown; GetWeaponItem must return an item for every saved value.
    /// </summary>
    private void RefreshWeaponLoadout() {
        m_attackWeapon = (PrimaryWeapon)ProfileManager.instance.GetInt(ProfileEnum.PRIMARY_WEAPON);
        m_defendWeapon = (SecondaryWeapon)ProfileManager.instance.GetInt(ProfileEnum.SECONDARY_WEAPON);

        Debug.Log("Attack " + m_attackWeapon.ToString() + "; Defend " + m_defendWeapon.ToString());

        var attackItem = WeaponItemManager.instance.GetWeaponItem(m_attackWeapon);
        if (!attackItem.IsUnlocked()) {
            ProfileManager.instance.SetInt(ProfileEnum.PRIMARY_WEAPON, (int)PrimaryWeapon.GUN);
            attackItem = WeaponItemManager.instance.GetWeaponItem(PrimaryWeapon.GUN);
        }
        m_attackIcon.mainTexture = attackItem.m_loadoutTexture;

        var defendItem = WeaponItemManager.instance.GetWeaponItem(m_defendWeapon);
        if (!defendItem.IsUnlocked()) {
            ProfileManager.instance.SetInt(ProfileEnum.SECONDARY_WEAPON, (int)SecondaryWeapon.KNIFE);
            defendItem = WeaponItemManager.instance.GetWeaponItem(SecondaryWeapon.KNIFE);
        }
        m_defendIcon.mainTexture = defendItem.m_loadoutTexture;

        ProfileManager.instance.Save();
    }

    private void OnBackClicked() {
        // Leaving needs confirmation only while a rematch invitation awaits a response: OK cancels
        // the invitation, clears its data and goes back, while BACK passes no callback.
        if (RematchManager.invitationState == InvitationState.RESPOND) {
            string title = ConfigManager.instance.m_stringData.m_rematchCancelTitleText;
            string dialogueStr = ConfigManager.instance.m_stringData.m_rematchCancelDialogueText;
            PanelManager.instance.ShowNormalPopup(
                title,
                dialogueStr,
                PopupButtonType.BACK,
                null,
                PopupButtonType.OK,
                (a) => {
                    GlobalManager.instance.networkBase.CancelInvitation();
                    RematchManager.ClearInvitationData();
                    PanelManager.instance.Back();
                }
            );
        }
        else {
            PanelManager.instance.Back();
        }
    }

    /// <summary>
    /// Detaches the back-button panel attached in Initialize, using the same path and anchor.
    /// </summary>
    public override void Uninitialize() {
        Detach(ref m_backBtnPanel, "TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
    }

    /// <summary>
    /// Returns the first non-consumable item whose Id contains "powerup.slot" as a substring, or
    /// null when none does; the list order decides which match wins.
    /// </summary>
    private PurchasableItem GetPowerupPuchasableItem() {
        var purchasableItems = PurchaseManager.instance.GetNonConsumablePurchasableItems();
        foreach (var purchasableItem in purchasableItems) {
            if (purchasableItem.Id.Contains("powerup.slot")) {
                return purchasableItem;
            }
        }

        return null;
    }
}
