/*
 * Runs the single-player lobby: it shows the player's name, avatar, four-digit rating and badge
 * count with a refill timer, and starts an AI match from the solo button when a badge is
 * available. Stats are repopulated on every activation, while the badge label is rebuilt every
 * frame in Update. Players without an avatar, or with the tutorial cheat on, get a tutorial
 * overlay and a disabled back button until Deactivate removes the overlay and enables the back
 * button again.
 */
using System;
using UnityEngine;
using Pelsatia;

public class SPLobbyPanelLogic : PanelLogicBase
{
    public GamepadUiObject m_imageButtonGamepadUiObject;
    [SerializeField]
    private UILabel m_ratingOnes;
    [SerializeField]
    private UILabel m_ratingTens;
    [SerializeField]
    private UILabel m_ratingHundreds;
    [SerializeField]
    private UILabel m_ratingThousands;

    private UIButton m_avatarButton;
    private Transform m_playerDataProfile;
    private TitleSceneController m_sceneController;
    private ProfileManager m_profileManager;
    private UILabel m_badgeCountLabel;
    private UILabel m_badgeTimerLabel;
    private UITexture m_avatarImage;
    private GameObject m_tutorialOverlay;
    private GameObject m_backBtnPanel;
    [SerializeField]
    private UIButton m_soloButton;
    [SerializeField]
    private UILabel m_usernameLabel;
    [SerializeField]
    private Transform m_bgSprite;

    public override void Activate (PanelActivation reason)
    {
        PopulateSinglePlayerStats();

        GlobalManager.instance.NoNetworking();
    }

    public override void Initialize()
    {
        LoadAssetBundleTextures();

        m_sceneController = GameObject.Find("SceneController").GetComponent<TitleSceneController>();

        m_backBtnPanel = Attach("TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
        m_avatarButton = transform.Find("Image Button").GetComponent<UIButton>();
        m_playerDataProfile = transform.Find("SinglePlayerDataProfile");

        Transform badgeContainer = m_playerDataProfile.Find("BadgeContainer");
        m_badgeCountLabel = badgeContainer.Find( "BadgeLabel" ).GetComponent<UILabel>();
        m_badgeTimerLabel = badgeContainer.Find( "BadgeTimerLabel" ).GetComponent<UILabel>();
        m_avatarImage = m_avatarButton.transform.Find("SPPlayerAvatarImage").gameObject.GetComponent<UITexture>();
        // Falls back to "Player" when no unique account name has been set.
        m_usernameLabel.text = AccountManager.instance.CheckHydraUniqueNameSet() ? AccountManager.instance.GetHydraUniqueName(false) : "Player";

        UIEventListener.Get(m_avatarButton.gameObject).onClick = AvatarSelectClicked;
        UIEventListener.Get(m_soloButton.gameObject).onClick = SoloClicked;

        if( string.IsNullOrEmpty(AccountManager.instance.avatarId) || AppManager.instance.cheats.forceAvatarTutorial)
        {
            m_tutorialOverlay = Attach( "TitleScene/CenterSinglePlayerLobbyTutorialPanel", UIAnchor.Side.Center );
            Disable(m_backBtnPanel);
        }
    }

    private void AvatarSelectClicked( GameObject sender )
    {
        PanelManager.instance.Push("TitleScene/CenterAvatarSelectPanel", UIAnchor.Side.Center, true);
    }

    /// <summary>
    /// Goes to the multiplayer lobby only with an account and a unique name; with an account but no
    /// name, it tells the name editor to return to the multiplayer lobby and opens the accounts
    /// panel; with no account, a sign-in popup with a back button is shown.
    /// </summary>
    private void VersusClicked( GameObject sender )
    {
        AnalyticsManager.instance.AppFlowMainMenuClickVersus();

        if( AccountManager.isAccountAvailable )
        {
            if (AccountManager.instance.CheckHydraUniqueNameSet())
            {
                PanelManager.instance.Push("TitleScene/MPLobbyPanel", UIAnchor.Side.Center, true);
            }
            else
            {
                BellesWar.UniqueNameEditLogic.finishTarget = UniqueNameReturnTarget.MP_LOBBY_PANEL;
                PanelManager.instance.Push("TitleScene/AccountsPanel", UIAnchor.Side.Center, true);
            }
        }
        else
        {
            string title = ConfigManager.instance.m_stringData.m_hydraSignInTitleText;
            string body = ConfigManager.instance.m_stringData.m_hydraSignInDialogueText;
            PanelManager.instance.ShowNormalPopup(title, body, PopupButtonType.BACK, null);
        }
    }

    private void Update()
    {
        // Runs every frame so the refill countdown keeps ticking on screen.
        BadgeLabelUpdate();
    }

    private void PopulateSinglePlayerStats()
    {
        m_profileManager = ( object )( ProfileManager.instance ) as ProfileManager;
        int rating = ProfileManager.instance.GetInt( ProfileEnum.MARSHAL_RATING );
        // The rating string is read by position, so it must hold at least four characters: index 0
        // goes to thousands, 1 to hundreds, 2 to tens and 3 to ones. MarkAsChanged after each text
        // update makes NGUI redraw the label.
        string ratingString = m_profileManager.ConvertRatingToDecimalString( rating, false );
        m_ratingThousands.text = ratingString[0].ToString();
        m_ratingThousands.MarkAsChanged();
        m_ratingHundreds.text = ratingString[1].ToString();
        m_ratingHundreds.MarkAsChanged();
        m_ratingTens.text = ratingString[2].ToString();
        m_ratingTens.MarkAsChanged();
        m_ratingOnes.text = ratingString[3].ToString();
        m_ratingOnes.MarkAsChanged();

        m_avatarImage.mainTexture = AvatarManager.instance.GetAvatarImageById(AccountManager.instance.avatarId);
        m_avatarImage.MarkAsChanged();
    }

    private void BadgeLabelUpdate()
    {
        int badgeCount = ProfileManager.instance.GetBadgeCount();
        m_badgeCountLabel.text = badgeCount.ToString();

        TimeSpan nextRefillTime = ConfigManager.instance.nextLivesRefill;
        // Below the configured maximum, the timer shows the minutes and seconds components of the
        // time to the next refill, each padded to two digits, so 3 minutes 7 seconds shows 03:07;
        // at or above the maximum the configured badges text is shown instead.
        if( badgeCount < ConfigManager.instance.gameConfig.m_livesMaximum )
        {
            //badge label
            string badgeTime = nextRefillTime.Minutes.ToString( "00" ) + ":" + nextRefillTime.Seconds.ToString( "00" );
            m_badgeTimerLabel.text = badgeTime;

        }
        else
        {
            m_badgeTimerLabel.text = ConfigManager.instance.m_stringData.m_badgesText;
        }
    }

    private void SoloClicked( GameObject sender )
    {
        // A badge is needed to play solo: with one or more, the scene's loading state switches to
        // an AI opponent; with none, the out-of-badges panel opens. The checkpoint below is
        // recorded in both cases.
        if( ProfileManager.instance.GetBadgeCount() > 0 )
        {
            m_sceneController.loadingState.SetState( GameOpponent.Style.AI );
        }
        else
        {
            AnalyticsManager.instance.PurchaseFunnelBadgesOffline();

            PanelManager.instance.Push( "TitleScene/CenterOutOfBadgesPanel", UIAnchor.Side.Center, true );
        }
        AnalyticsManager.instance.RegisterCheckpoint("OnAcceptPlayer");

    }

    public override void Deactivate (PanelDeactivation reason)
    {
        // The overlay field is set only when Initialize attached the tutorial, so this undoes that
        // case: the back panel is enabled again and the overlay is detached.
        if(m_tutorialOverlay != null)
        {
            Enable(m_backBtnPanel);
            Detach( ref m_tutorialOverlay, "TitleScene/CenterSinglePlayerLobbyTutorialPanel", UIAnchor.Side.Center );
        }
    }

    public override void Uninitialize()
    {
        // Releases the back button panel attached in Initialize.
        Detach(ref m_backBtnPanel, "TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
    }
}
