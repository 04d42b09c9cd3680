/*
 * Runs the title-scene main menu: Initialize finds the menu buttons by scene-wide name, hooks each
 * to both its WorldSpaceButton Click event and an NGUI click listener, and then starts the
 * first-run reward chain. AwardInitialPurse grants the configured starting gold once, setting the
 * profile flag before saving and paying out, and then leads into GoldCoinPowerupConversion, which
 * turns an old power-up slot and stock into a gold refund and may then show the Elvira deck ad.
 * While the starting-gold popup is pending the WorldSpaceButton handlers are detached. Each click
 * handler records an analytics event and pushes a panel by path, or shows a popup when no account
 * is available.
 */
using UnityEngine;
using Pelsatia;

namespace BellesWar
{
    public class MainMenuPanelLogic : PanelLogicBase
    {
        /// <summary>
        /// Format strings take the coin amount as {0}.
        /// </summary>
        const string REFUND_TITLE = "Notice";
        const string REFUND_MESSAGE = "Your previous purchases have been converted to {0} Gold Coins!";

        const string INITIAL_AWARD_TITLE = "Notice";
        const string INITIAL_AWARD_MESSAGE = "We just added {0} Gold Coins to your balance. Enjoy!";

        GameObject m_mainMenu;
        GameObject m_marshalModeButton;
        GameObject m_playOnlineButton;
        GameObject m_storeButton;
        GameObject m_achievementsButton;
        GameObject m_settingsButton;

        TitleSceneController m_titleSceneController;

        /// <summary>
        /// Set in the inspector; Initialize writes the app's formatted revision into it.
        /// </summary>
        [SerializeField]
        private UILabel m_versionLabel;

        public override void Initialize()
        {
            LoadAssetBundleTextures();

            // GameObject.Find searches the whole scene by name, so these objects must be active
            // and uniquely named or the .gameObject access throws.
            m_mainMenu = GameObject.Find("PoleMenu").gameObject;
            m_titleSceneController = GameObject.Find("SceneController").gameObject.GetComponent<TitleSceneController>();
            m_marshalModeButton = GameObject.Find("MarshalModeButton").gameObject;
            m_playOnlineButton = GameObject.Find("PlayOnlineButton").gameObject;
            m_storeButton = GameObject.Find("StoreButton").gameObject;
            m_achievementsButton = GameObject.Find("AchievementsButton").gameObject;
            m_settingsButton = GameObject.Find("SettingsButton").gameObject;

            // WorldSpaceButton handlers are added with +=, which DisableMainMenuPanel and
            // EnableMainMenuPanel later remove and re-add.
            m_marshalModeButton.GetComponent<WorldSpaceButton>().Click += ClickMarshalMode;
            m_playOnlineButton.GetComponent<WorldSpaceButton>().Click += ClickPlayOnline;
            m_storeButton.GetComponent<WorldSpaceButton>().Click += ClickStore;
            m_achievementsButton.GetComponent<WorldSpaceButton>().Click += ClickAchievement;
            m_settingsButton.GetComponent<WorldSpaceButton>().Click += ClickSettings;

            //NoGUI version
            UIEventListener.Get(m_marshalModeButton.gameObject).onClick = ClickMarshalMode;
            UIEventListener.Get(m_playOnlineButton.gameObject).onClick = ClickPlayOnline;
            UIEventListener.Get(m_storeButton.gameObject).onClick = ClickStore;
            UIEventListener.Get(m_achievementsButton.gameObject).onClick = ClickAchievement;
            UIEventListener.Get(m_settingsButton.gameObject).onClick = ClickSettings;

            m_versionLabel.text = AppManager.instance.formattedRevision;

            m_mainMenu.SetActive(true);

            // Runs last, after the handlers are wired, because it may detach them at once.
            AwardInitialPurse();
        }

        /// <summary>
        /// Detaches only the WorldSpaceButton Click handlers; every call must be paired with
        /// EnableMainMenuPanel, since a second += without a -= would fire a handler twice per
        /// click.
        /// </summary>
        void DisableMainMenuPanel()
        {
            m_marshalModeButton.GetComponent<WorldSpaceButton>().Click -= ClickMarshalMode;
            m_playOnlineButton.GetComponent<WorldSpaceButton>().Click -= ClickPlayOnline;
            m_storeButton.GetComponent<WorldSpaceButton>().Click -= ClickStore;
            m_achievementsButton.GetComponent<WorldSpaceButton>().Click -= ClickAchievement;
            m_settingsButton.GetComponent<WorldSpaceButton>().Click -= ClickSettings;
        }

        void EnableMainMenuPanel()
        {
            m_marshalModeButton.GetComponent<WorldSpaceButton>().Click += ClickMarshalMode;
            m_playOnlineButton.GetComponent<WorldSpaceButton>().Click += ClickPlayOnline;
            m_storeButton.GetComponent<WorldSpaceButton>().Click += ClickStore;
            m_achievementsButton.GetComponent<WorldSpaceButton>().Click += ClickAchievement;
            m_settingsButton.GetComponent<WorldSpaceButton>().Click += ClickSettings;
        }

        /// <summary>
        /// First run: the flag is set before Save so the award is not granted twice; if the save
        /// fails the flag is cleared again and the buttons come back, so the award is retried on a
        /// later Initialize. Later runs go straight to the power-up conversion. A missing game
        /// config only logs, leaving the flag unset.
        /// </summary>
        void AwardInitialPurse()
        {
            if (!ProfileManager.instance.GetBool(ProfileEnum.INITIAL_PURSE_AWARDED))
            {
                if (AppManagerBase<ConfigManager>.instance.gameConfig != null)
                {
                    DisableMainMenuPanel();
                    ProfileManager.instance.SetBool(ProfileEnum.INITIAL_PURSE_AWARDED, true);
                    ProfileManager.instance.Save((bool isSuccess) =>
                    {
                        if (isSuccess)
                        {
                            CoroutineTracker awardingTracker = AppMonoManagerBase<CoroutineManager>.instance.CreateTracker(CoroutineManager.LogLevel.NONE);
                            // A coroutine from CoroutineManager feeds m_initialPurseValue into
                            // CurrencyManager.UpdatePurse; the popup is shown alongside it.
                            AppMonoManagerBase<CoroutineManager>.instance.AddCoroutine(awardingTracker, AppManagerBase<ConfigManager>.instance.gameConfig.m_initialPurseValue, 0, AppManagerBase<CurrencyManager>.instance.UpdatePurse);

                            AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup(INITIAL_AWARD_TITLE, string.Format(INITIAL_AWARD_MESSAGE, AppManagerBase<ConfigManager>.instance.gameConfig.m_initialPurseValue), PopupButtonType.OK, delegate (PopupActionButton button)
                            {
                                // The buttons are re-enabled only when the popup's OK is pressed,
                                // and the conversion runs first, so its refund popup can follow
                                // this one.
                                GoldCoinPowerupConversion();
                                EnableMainMenuPanel();
                            });
                        }
                        else
                        {
                            Debug.LogWarning("Unable to save profile:AwardInitialPurse()");
                            ProfileManager.instance.SetBool(ProfileEnum.INITIAL_PURSE_AWARDED, false);
                            EnableMainMenuPanel();
                        }
                    });
                }
                else
                {
                    Debug.LogError("Game config did not load.");
                }
            }
            else
            {
                GoldCoinPowerupConversion();
            }
        }

        /// <summary>
        /// Does nothing when POWER_UP_ITEM is already -1. Otherwise the slot is cleared, and on the
        /// first conversion the refund is the unit value times the stored power-ups, which are then
        /// zeroed; for example 2 old, 1 primary and 0 secondary at 50 each gives 150. With no
        /// stored power-ups the refund is one unit value, and with no config it is 0.
        /// </summary>
        void GoldCoinPowerupConversion()
        {
            int refundValue = 0;

            int originalSlotValue = ProfileManager.instance.GetInt(ProfileEnum.POWER_UP_ITEM);

            if (originalSlotValue != -1)
            {
                ProfileManager.instance.SetInt(ProfileEnum.POWER_UP_ITEM, -1);

                if (!ProfileManager.instance.GetBool(ProfileEnum.SLOT_CONVERTED))
                {
                    // Starting value used when the power-up counts are all zero.
                    refundValue = AppManagerBase<ConfigManager>.instance.gameConfig != null ? AppManagerBase<ConfigManager>.instance.gameConfig.m_powerupRefundValue : 0;

                    ProfileManager.instance.SetBool(ProfileEnum.SLOT_CONVERTED, true);

                    int oldCount = ProfileManager.instance.GetInt(ProfileEnum.OLD_POWER_UPS);
                    int primaryCount = ProfileManager.instance.GetInt(ProfileEnum.PRIMARY_POWER_UPS);
                    int secondaryCount = ProfileManager.instance.GetInt(ProfileEnum.SECONDARY_POWER_UPS);
                    int totalPowerupCount = oldCount + primaryCount + secondaryCount;
                    if (totalPowerupCount > 0 && AppManagerBase<ConfigManager>.instance.gameConfig != null)
                    {
                        refundValue = totalPowerupCount * AppManagerBase<ConfigManager>.instance.gameConfig.m_powerupRefundValue;

                        ProfileManager.instance.SetInt(ProfileEnum.OLD_POWER_UPS, 0);
                        ProfileManager.instance.SetInt(ProfileEnum.PRIMARY_POWER_UPS, 0);
                        ProfileManager.instance.SetInt(ProfileEnum.SECONDARY_POWER_UPS, 0);
                    }

                    // The lambda captures refundValue and the three old counts, which the failure
                    // branch uses to put the profile back as it was, including the slot and
                    // SLOT_CONVERTED, so the conversion runs again next time.
                    ProfileManager.instance.Save((bool isSuccess) =>
                    {
                        if (isSuccess)
                        {
                            CoroutineTracker refundTracker = AppMonoManagerBase<CoroutineManager>.instance.CreateTracker(CoroutineManager.LogLevel.NONE);
                            AppMonoManagerBase<CoroutineManager>.instance.AddCoroutine(refundTracker, refundValue, 0, AppManagerBase<CurrencyManager>.instance.UpdatePurse);

                            AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup(REFUND_TITLE, string.Format(REFUND_MESSAGE, refundValue.ToString()), PopupButtonType.OK, delegate (PopupActionButton button)
                            {
                                // The ad check runs only after the refund popup is dismissed.
                                ShowElviraAd();
                            });
                        }
                        else
                        {
                            Debug.LogWarning("Unable to save profile:GoldCoinPowerupConversion()");
                            ProfileManager.instance.SetInt(ProfileEnum.POWER_UP_ITEM, originalSlotValue);
                            ProfileManager.instance.SetBool(ProfileEnum.SLOT_CONVERTED, false);
                            ProfileManager.instance.SetInt(ProfileEnum.OLD_POWER_UPS, oldCount);
                            ProfileManager.instance.SetInt(ProfileEnum.PRIMARY_POWER_UPS, primaryCount);
                            ProfileManager.instance.SetInt(ProfileEnum.SECONDARY_POWER_UPS, secondaryCount);
                        }
                    });
                }
                else
                {
                    // Already converted: the ad check runs and Save persists the slot cleared to
                    // -1 above.
                    ShowElviraAd();

                    ProfileManager.instance.Save();
                }
            }
        }

        /// <summary>
        /// Considers the ad only when the Elvira deck exists, is visible in the store and is not
        /// owned. The first time it always shows and records ELVIRA_AD_SHOWN; after that
        /// Random.Range(0, 5) with ints yields 0 to 4, so it shows on one call in five.
        /// </summary>
        void ShowElviraAd()
        {
            DeckManager.Deck deck = AppManagerBase<DeckManager>.instance.GetDeckById("com.pelsatia.belleswar.deck.elvira");

            if (deck != null && deck.config.m_info.isVisibleInStore && !deck.config.m_info.isOwned)
            {
                bool AdShown = ProfileManager.instance.GetBool(ProfileEnum.ELVIRA_AD_SHOWN) ;
                if (!AdShown)
                {
                    AppMonoManagerBase<PanelManager>.instance.Push("Ad/ElviraAdPanel", UIAnchor.Side.Center, true);
                    ProfileManager.instance.SetBool(ProfileEnum.ELVIRA_AD_SHOWN, true);
                    ProfileManager.instance.Save();
                }
                else if (UnityEngine.Random.Range(0, 5) == 0)
                    AppMonoManagerBase<PanelManager>.instance.Push("Ad/ElviraAdPanel", UIAnchor.Side.Center, true);
                    
            }
        }

        void ClickMarshalMode(GameObject sender)
        {
            AppManagerBase<AnalyticsManager>.instance.AppFlowMainMenuClickPlay();
            AppManagerBase<AnalyticsManager>.instance.RegisterCheckpoint("CHARACTER_SELECT");
            int badgeCount = ProfileManager.instance.GetBadgeCount();
      
            // The avatar-select voice line plays only outside a replay and when the profile has at
            // least one badge.
            if (!coreInterface.isReplay && badgeCount > 0)
            {
                audioManager.Play(AudioClipGroupName.VO_AVATAR_SELECT);
            }

            // The lobby panel is pushed with an explicitly null parameter set.
            Parameters params_ = null;
            AppMonoManagerBase<PanelManager>.instance.Push("TitleScene/SPLobbyPanel", UIAnchor.Side.Center, true, params_);
        }

        void ClickPlayOnline(GameObject sender)
        {
            AppManagerBase<AnalyticsManager>.instance.AppFlowMainMenuClickVersus();
            // Three routes: with an account and a unique name, go to the multiplayer options; with
            // an account but no name, go to the accounts panel with UniqueNameEditLogic told to
            // finish at the MP lobby; with no account, show the sign-in popup from config strings.
            if (AccountManager.isAccountAvailable)
            {
                if (AccountManager.instance.CheckHydraUniqueNameSet())
                {
                    AppMonoManagerBase<PanelManager>.instance.Push("TitleScene/MultiplayerOptionsPanel", UIAnchor.Side.Center, true);
                }
                else
                {
                    UniqueNameEditLogic.finishTarget = UniqueNameReturnTarget.MP_LOBBY_PANEL;
                    AppMonoManagerBase<PanelManager>.instance.Push("TitleScene/AccountsPanel", UIAnchor.Side.Center, true);
                }
            }
            else
            {
                string title = AppManagerBase<ConfigManager>.instance.m_stringData.m_hydraSignInTitleText;
                string dialogue = AppManagerBase<ConfigManager>.instance.m_stringData.m_hydraSignInDialogueText;

                AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup(title, dialogue, PopupButtonType.BACK);
            }
        }

        void ClickStore(GameObject sender)
        {
            AppManagerBase<AnalyticsManager>.instance.AppFlowMainMenuClickStore();
            
            // The store still opens; the static flag tells StorePanelLogic to show its shop error
            // instead.
            if (!PurchaseManager.isPurchasingEnabled)
            {
                StorePanelLogic.showShopError = true;
            }
            AppMonoManagerBase<PanelManager>.instance.Push("TitleScene/StorePanel", UIAnchor.Side.Center, true);
        }

        void ClickAchievement(GameObject sender)
        {
            AppManagerBase<AnalyticsManager>.instance.AppFlowMainMenuClickAchievements();
            // Achievements need an account; otherwise a popup with a fixed message appears under
            // the config's sign-in title.
            if (AccountManager.isAccountAvailable)
            {
                AppMonoManagerBase<PanelManager>.instance.Push("TitleScene/CenterAchievementsPanel", UIAnchor.Side.Center, true);
            }
            else
            {
                string title = AppManagerBase<ConfigManager>.instance.m_stringData.m_hydraSignInTitleText;
                string dialogue = "Please restart the game while connected to a wireless network!";

                AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup(title, dialogue, PopupButtonType.BACK);
            }
        }

        void ClickSettings(GameObject sender)
        {
            AppManagerBase<AnalyticsManager>.instance.AppFlowMainMenuClickSettings();
            AppMonoManagerBase<PanelManager>.instance.Push("TitleScene/SettingsPanel", UIAnchor.Side.Center, true);
        }

        /// <summary>
        /// Activation and deactivation only show and hide the scene's menu object found in
        /// Initialize; the button handlers stay attached.
        /// </summary>
        public override void Activate(PanelActivation reason)
        {
            m_mainMenu.SetActive(true);
        }

        public override void Deactivate(PanelDeactivation reason)
        {
            m_mainMenu.SetActive(false);
        }

        public override void Uninitialize()
        {
        }
           
    }
}
