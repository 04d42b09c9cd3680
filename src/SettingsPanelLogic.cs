/*
 * Runs the settings panel: music and sound toggles, purchase restore, credits, accounts and an
 * external website link, plus landscape and default layouts. Initialize hooks up the button
 * handlers and subscribes to the purchase manager's restore events, which Uninitialize removes
 * again. Update polls the purchase manager each frame: while restoring, a wait panel replaces the
 * back and credits buttons, and in any other state they come back. The restore success popup
 * resets the state to BASE, which is what lets Update hide the wait panel.
 */
using UnityEngine;
using Pelsatia;

public class SettingsPanelLogic : PanelLogicBase
{
    private const string STORE_UNAVAILABLE_TITLE = "Shop Error";
    private const string STORE_UNAVAILABLE_MESSAGE = "Shop could not be reached. Check your connection and try again.";

    private GameObject m_backButtonPanel = null;

    /// <summary>
    /// Each pairs a toggle game object with its TitleSceneButtonEnum value, both set in Initialize.
    /// </summary>
    private TitleSceneButton m_tsbMusic = new TitleSceneButton();
    private TitleSceneButton m_tsbAudio = new TitleSceneButton();

    [SerializeField]
    private GameObject m_paperBg = null;
    [SerializeField]
    private GameObject m_musicButton = null;
    [SerializeField]
    private GameObject m_audioButton = null;
    [SerializeField]
    private UIButton m_restoreButton = null;
    [SerializeField]
    private UIButton m_creditsButton = null;
    [SerializeField]
    private UILabel m_settingsLabel = null;
    [SerializeField]
    private GameObject m_accountsButton = null;
    [SerializeField]
    private GameObject m_websiteLinkButton = null;

    /// <summary>
    /// Child named RestoreWaitPanel, shown only while a restore is in progress.
    /// </summary>
    private GameObject m_restoreWaitPanel = null;

    public override void Initialize()
    {
        LoadAssetBundleTextures ();

        m_backButtonPanel = Attach("TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);

        UIEventListener.Get( m_musicButton ).onClick = OnMusicClicked;
        UIEventListener.Get( m_audioButton ).onClick = OnAudioClicked;
        UIEventListener.Get( m_restoreButton.gameObject ).onClick = OnRestoreClicked;
        UIEventListener.Get( m_creditsButton.gameObject ).onClick = OnCreditsClicked;

        UIEventListener.Get( m_accountsButton ).onClick = OnAccountsClicked;
        UIEventListener.Get( m_websiteLinkButton ).onClick = OnWebsiteClicked;

        AnalyticsManager.instance.RegisterCheckpoint( "SETTINGS" );
        m_tsbMusic.button = TitleSceneButtonEnum.SETTING_MUSIC;
        m_tsbMusic.gameObject = m_musicButton;

        m_tsbAudio.button = TitleSceneButtonEnum.SETTING_AUDIO;
        m_tsbAudio.gameObject = m_audioButton;

        // The sprite is given the negation of each enable flag; the click handlers pass the same
        // negation so the sprite stays in step with the setting.
        m_tsbMusic.UpdateSprite( !audioManager.enableMusic );
        m_tsbAudio.UpdateSprite( !audioManager.enableAudio );

        // Restore Purchase Wait Panel
        m_restoreWaitPanel = transform.Find( "RestoreWaitPanel" ).gameObject;
        if( m_restoreWaitPanel == null )
        {
            Debug.LogWarning( "PurchaseWaitPanel not found" );
        }
        else
        {
            m_restoreWaitPanel.SetActive( false );
        }

        // RestorePurchaes handlers
        PurchaseManager.instance.onRestoreSuccessful += OnRestoreSuccessful;
        PurchaseManager.instance.onRestoreFailure += OnRestoreFailure;
    }

    private void Update()
    {
        m_tsbMusic.DirtyUpdate();
        m_tsbAudio.DirtyUpdate();

        PurchaseManagerState state = PurchaseManager.instance.GetCurrentState();

        // Only PURCHASE_RESTORING shows the wait panel; every other state, BASE included, takes
        // the restore-done path.
        switch( state )
        {
            case PurchaseManagerState.PURCHASE_RESTORING:
            {
                PurchaseRestoringState();
                break;
            }
            default:
            {
                BaseState();
                break;
            }
        }
    }

    public void OnAccountsClicked( GameObject sender )
    {
        AnalyticsManager.instance.AppFlowMainMenuClickAccounts();

        // Without an account, a popup asks the player to restart while connected instead of
        // opening accounts; with one, the name editor is told to return to the accounts panel.
        if( AccountManager.isAccountAvailable )
        {
            BellesWar.UniqueNameEditLogic.finishTarget = UniqueNameReturnTarget.ACCOUNTS_PANEL;
            PanelManager.instance.Push( "TitleScene/AccountsPanel", UIAnchor.Side.Center, true );
        }
        else
        {
            string title = ConfigManager.instance.m_stringData.m_hydraSignInTitleText;
            string body = "Please restart the game while connected to a wireless network!";
            PanelManager.instance.ShowNormalPopup( title, body, PopupButtonType.BACK, null );
        }
    }

    public void OnWebsiteClicked( GameObject sender )
    {
        // Opens a fixed web address through the platform, outside the game.
        Application.OpenURL("http://www.gamestudio.example/projects/duel-game/");
    }

    private void ShowBackButtonPanel()
    {
        // Does nothing when no back panel was attached.
        if( m_backButtonPanel != null )
        {
            PanelManager.instance.Enable( gameObject, m_backButtonPanel.gameObject, PanelEnabling.REENABLE );
        }
    }

    private void HideBackButtonPanel()
    {
        if( m_backButtonPanel != null )
        {
            PanelManager.instance.Disable( gameObject, m_backButtonPanel.gameObject, PanelDisabling.DISABLE );
        }
    }

    private void ShowCreditsButton()
    {
        // activeSelf is checked so the object is only toggled when its state actually differs.
        if( !m_creditsButton.gameObject.activeSelf )
        {
            m_creditsButton.gameObject.SetActive( true );
        }
    }

    private void HideCreditsButton()
    {
        if( m_creditsButton.gameObject.activeSelf )
        {
            m_creditsButton.gameObject.SetActive( false );
        }
    }

    private void UpdateMusicSprite()
    {
        m_tsbMusic.UpdateSprite( !audioManager.enableMusic );
    }

    private void UpdateAudioSprite()
    {
        m_tsbAudio.UpdateSprite( !audioManager.enableAudio );
    }

    public void OnMusicClicked( GameObject sender )
    {
        audioManager.enableMusic = !audioManager.enableMusic;
        AnalyticsManager.instance.AppFlowSettingsMusic( audioManager.enableMusic );

        UpdateMusicSprite();
    }

    public void OnAudioClicked( GameObject sender )
    {
        audioManager.enableAudio = !audioManager.enableAudio;
        AnalyticsManager.instance.AppFlowSettingsAudio( audioManager.enableAudio );

        UpdateAudioSprite();
    }

    private void OnRestoreClicked( GameObject sender )
    {
        // When purchasing is disabled, the store error popup is shown, and closing it resets the
        // purchase state to BASE.
        if( PurchaseManager.isPurchasingEnabled )
        {
            PurchaseManager.instance.RestorePurchases();
        }
        else
        {
            Pelsatia.PanelManager.instance.ShowNormalPopup( STORE_UNAVAILABLE_TITLE, STORE_UNAVAILABLE_MESSAGE,
                                                            PopupButtonType.BACK,
                                                            delegate( PopupActionButton button )
            {
                PurchaseManager.instance.SetCurrentState( PurchaseManagerState.BASE );
            } );
        }
    }

    private void OnCreditsClicked( GameObject sender )
    {
        AnalyticsManager.instance.AppFlowSettingsCredits();

        PanelManager.instance.Push( "TitleScene/CreditsPanel", UIAnchor.Side.Center, true );
    }

    private void BaseState()
    {
        // Runs every frame outside a restore, but only acts while the wait panel is visible: it
        // hides the panel once and brings back the back panel and credits button. Unity's object
        // truth test skips everything if the panel is missing or destroyed.
        if( m_restoreWaitPanel && m_restoreWaitPanel.activeSelf )
        {
            m_restoreWaitPanel.SetActive( false );

            ShowBackButtonPanel();
            ShowCreditsButton();
        }
    }

    private void PurchaseRestoringState()
    {
        // The first restoring frame shows the wait panel and hides the back and credits buttons;
        // every later frame while still restoring writes the configured restoring text into its
        // InfoLabel child.
        if( m_restoreWaitPanel && !m_restoreWaitPanel.activeSelf )
        {
            m_restoreWaitPanel.SetActive( true );

            HideBackButtonPanel();
            HideCreditsButton();
        }
        else if( m_restoreWaitPanel )
        {
            GameObject messageLabelObject = m_restoreWaitPanel.transform.Find( "InfoLabel" ).gameObject;
            if( messageLabelObject )
            {
                UILabel messageLabel = messageLabelObject.GetComponent<UILabel>();
                messageLabel.text = ConfigManager.instance.m_stringData.m_purchaseRestoringText;
            }
        }
    }

    /// <summary>
    /// Called by the purchase manager when a restore completes; the popup's callback sets the state
    /// back to BASE so the next Update hides the wait panel.
    /// </summary>
    private void OnRestoreSuccessful( string results )
    {
        string title = "Success!";
        string body = ConfigManager.instance.m_stringData.m_purchaseRestoreSuccessText;
        PanelManager.instance.ShowNormalPopup( title, body,
                                               PopupButtonType.BACK,
                                               delegate( PopupActionButton button )
        {
            PurchaseManager.instance.SetCurrentState( PurchaseManagerState.BASE );
        } );
    }

    /// <summary>
    /// Called by the purchase manager when a restore fails; shows the configured failure text with
    /// a back button.
    /// </summary>
    private void OnRestoreFailure( string results )
    {
        string title = "Failure!";
        string body = ConfigManager.instance.m_stringData.m_purchaseRestoreFailedText;
        PanelManager.instance.ShowNormalPopup( title, body,
                                               PopupButtonType.BACK,
            null );
    }

    public override void Uninitialize()
    {
        // Records the exit in analytics and saves the profile before removing the restore handlers
        // added in Initialize.
        AnalyticsManager.instance.AppFlowSettingsExit();
        ProfileManager.instance.Save();

        PurchaseManager.instance.onRestoreSuccessful -= OnRestoreSuccessful;
        PurchaseManager.instance.onRestoreFailure -= OnRestoreFailure;

        HideBackButtonPanel();
        HideCreditsButton();
    }

    /// <summary>
    /// Sets the layout of the panel. No plans to fluidly switch orientation, but this is a pretty quick way of updating layouts if that's needed
    /// </summary>
    /// <param name="aspect">Aspect.</param>
    public override void SetLayout(AspectRatio aspect)
    {
        // Landscape rotates the paper background by 90 and puts the music and audio buttons side
        // by side at the same height (x -161.9 and 167.2, y 77.38) at double scale; every other
        // orientation keeps the background unrotated and stacks them at x 0 with y 175 and -29 at
        // normal scale.
        AspectRatio orientation = aspect.GetOrientation();
        switch(orientation)
        {
        case AspectRatio.LANDSCAPE:
            m_paperBg.Rotate(90);
            m_paperBg.Scale(706, 912);
            m_musicButton.Position(-161.9f, 77.37976f);
            m_audioButton.Position(167.2f, 77.37976f);
            m_musicButton.Scale(2.0f, 2.0f);
            m_audioButton.Scale(2.0f, 2.0f);
            m_restoreButton.gameObject.Scale(1.75f, 1.75f);
            m_restoreButton.gameObject.Position(0.0f, -375.56f);
            m_creditsButton.gameObject.Anchor(BUTTON_ANCHOR_X_RIGHT_LANDSCAPE, 0.025f);
            m_creditsButton.gameObject.Scale(BUTTON_SCALE_LANDSCAPE, BUTTON_SCALE_LANDSCAPE);
            m_settingsLabel.gameObject.Scale(75.0f, 75.0f);
            m_settingsLabel.gameObject.Position(-3.5f, 306.59f);
            break;

        default:
            m_paperBg.Rotate(0.0f);
            m_paperBg.Scale(543.0f, 700.0f);
            m_musicButton.Position(0.0f, 175.0f);
            m_audioButton.Position(0.0f, -29.0f);
            m_musicButton.Scale(1.0f, 1.0f);
            m_audioButton.Scale(1.0f, 1.0f);
            m_restoreButton.gameObject.Scale(1.0f, 1.0f);
            m_restoreButton.gameObject.Position(0.0f, -294.3466f);
            m_creditsButton.gameObject.Anchor(BUTTON_ANCHOR_X_RIGHT_DEFAULT, 0.025f);
            m_creditsButton.gameObject.Scale(1.0f, 1.0f);
            m_settingsLabel.gameObject.Scale(54.0f, 54.0f);
            m_settingsLabel.gameObject.Position(-3.5f, 340.35f);
            break;
        }
    }
}
