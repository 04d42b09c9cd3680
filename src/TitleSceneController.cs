/*
 * Sets up the title scene. Startup subscribes to unhandled connection events, pushes the
 * background and main menu panels, and starts the menu music. It then picks a networking mode and
 * which lobby panels to open, based on the rematch invitation state, pending invites and a replay
 * request. Shutdown removes the subscription and shuts down the swf interface, so the two calls
 * pair up. OnConnectAction answers unauthorized and peer-disconnect events with popups that lead
 * back to the main menu.
 */
using UnityEngine;
using Pelsatia;
using BellesWar;

public class TitleSceneController : SceneControllerBase<TitleSceneState>
{
    private static readonly Pelsatia.DebugFilter.Level DEBUG_LEVEL = Pelsatia.DebugFilter.Level.CERT;
    private static readonly Pelsatia.DebugFilter.Detail DEBUG_DETAIL = Pelsatia.DebugFilter.Detail.FUNCTION;
    private static readonly Pelsatia.DebugFilter.Output DEBUG_OUTPUT = Pelsatia.DebugFilter.Output.UI_LOG;

    #region LANG
    /// <summary>
    /// Text for the UNAUTHORIZED popup in OnConnectAction.
    /// </summary>
    private const string AUTH_ERROR_TITLE   = "Connection Error";
    private const string AUTH_ERROR_MESSAGE = "Check your connection and try again";
    #endregion

    #region CONFIG
    [SerializeField] private BirdController m_everybodysHeardAboutTheBird;
    #endregion

    #region STATE
    /// <summary>
    /// Created in Startup with the LOADING_STATE id and exposed read-only through loadingState.
    /// </summary>
    private LoadingState m_loadingState;
    #endregion

    #region DEBUG
    private Pelsatia.DebugFilter m_debug;
    #endregion

    #region READ-ONLY
    public LoadingState loadingState
    {
        get { return m_loadingState; }
    }

    public BirdController bird
    {
        get { return m_everybodysHeardAboutTheBird; }
    }
    #endregion
    
    #region IMPLEMENT SCENECONTROLLERBASE
    public override void Startup()
    {
        // Connect events that no other handler took go to OnConnectAction until Shutdown
        // unsubscribes.
        NetworkBase.s_connectEventUnhandled += OnConnectAction;
                
        AppMonoManagerBase<PanelManager>.instance.Push("TitleScene/TitleSceneBGPanel");
        AppMonoManagerBase<PanelManager>.instance.Push("TitleScene/MainMenuPanel");

        // Used by the peer-disconnect popup callback, so it must exist before any such event
        // arrives.
        m_debug = new DebugFilter(this, DebugFilter.Level.WARNINGS, DebugFilter.Detail.FUNCTION);

        interfaces.swf.Init();
        
        m_loadingState = new LoadingState(this, TitleSceneState.LOADING_STATE);
                
        // The main-menu-open analytics event fires only while the play count is below 1.
        if (interfaces.core.GetPlays() < 1)
        {
            AppManagerBase<AnalyticsManager>.instance.AppFlowMainMenuOpen();
        }
        
    	interfaces.audio.Stop(AudioFeature.MUSIC, 0);
    	interfaces.audio.Play(AudioClipGroupName.MUSIC_MENU);
        interfaces.audio.InitializeTimerParameters();

        // Whether networking starts depends on this count in both the invitation and the
        // multiplayer replay paths.
        int badgeCount = ProfileManager.instance.GetBadgeCount();
        // Branch order sets priority: a pending rematch invitation comes first, then invites found
        // by NetworkBase, then a replay. Only when none apply are players cleared with networking
        // off.
        if (RematchManager.invitationState != InvitationState.NONE)
        {
            // With badges, both lobbies are pushed, leaving the multiplayer lobby on top. Without
            // badges, the invitation data is dropped instead.
            if (badgeCount > 0)
            {
                interfaces.core.ClearPlayers();
                UnityNetworking();
                
                AppMonoManagerBase<PanelManager>.instance.Push("TitleScene/SPLobbyPanel", UIAnchor.Side.Center, true);
                AppMonoManagerBase<PanelManager>.instance.Push("TitleScene/MPLobbyPanel", UIAnchor.Side.Center, true);
                AppManagerBase<AnalyticsManager>.instance.MultiplayerConnectionInvite();
            }
            else
            {
                RematchManager.ClearInvitationData();
            }
        }
        else if (NetworkBase.InitializeInvites())
        {
            NoNetworking();
        }
        else if (interfaces.core.isReplay)
        {
            // The replay flag is cleared here, so a later Startup does not take this path again.
            interfaces.core.isReplay = false;
            // A multiplayer replay reopens both lobbies and starts Unity networking only when
            // badges exist. Any other replay opens just the single-player lobby without
            // networking.
            if (interfaces.core.opponent != null && interfaces.core.opponent.isMultiplayer)
            {
                interfaces.core.ClearPlayers();
                if (badgeCount > 0)
                {
                    UnityNetworking();
                }
                else
                {
                    NoNetworking();
                }
                AppMonoManagerBase<PanelManager>.instance.Push("TitleScene/SPLobbyPanel", UIAnchor.Side.Center, true);
                AppMonoManagerBase<PanelManager>.instance.Push("TitleScene/MPLobbyPanel", UIAnchor.Side.Center, true);
            }
            else
            {
                NoNetworking();
                AppMonoManagerBase<PanelManager>.instance.Push("TitleScene/SPLobbyPanel", UIAnchor.Side.Center, true);
            }
        }
        else
        {
            interfaces.core.ClearPlayers();
            NoNetworking();
        }



    }

    private void BillerReady(string results)
    {
        Debug.Log("TitleSceneController|" + results);


    }

    public override void Shutdown()
    {
        interfaces.swf.Shutdown();
        NetworkBase.s_connectEventUnhandled -= OnConnectAction;
    }

    public override void RunGui()
    {


    }

    public override void RunUpdate(float deltaTime)
    {


    }
    #endregion
    
    #region BUTTON HANDLERS
    public void OnQuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Returns true for the two handled events so the caller treats them as consumed; every other
    /// event returns false.
    /// </summary>
    public bool OnConnectAction(ConnectEvent action, Parameters parameters)
    {
        StringConfig config = AppManagerBase<ConfigManager>.instance.m_stringData;
        switch (action)
        {
            case ConnectEvent.UNAUTHORIZED:
            {
                // Back returns to the main menu. Sign In sets the name-edit finish target to the
                // accounts panel, returns to the main menu and then pushes AccountsPanel on top of
                // it.
                AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup(AUTH_ERROR_TITLE, AUTH_ERROR_MESSAGE, 
                    PopupButtonType.BACK, delegate(PopupActionButton a) { AppMonoManagerBase<PanelManager>.instance.BackTo("TitleScene/MainMenuPanel"); }, 
                    PopupButtonType.SIGN_IN, delegate(PopupActionButton a) { 
                            UniqueNameEditLogic.finishTarget = UniqueNameReturnTarget.ACCOUNTS_PANEL;
                            AppMonoManagerBase<PanelManager>.instance.BackTo("TitleScene/MainMenuPanel");
                            AppMonoManagerBase<PanelManager>.instance.Push("TitleScene/AccountsPanel", UIAnchor.Side.Center, true);
                    });
                return true;
            }

            case ConnectEvent.PEER_DISCONNECT:
                {
                    // Title and message come from the configured string data rather than the
                    // constants above.
                    AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup(config.m_errPlayerDisconnectedTitle, config.m_errPlayerDisconnectedMsg,
                        PopupButtonType.BACK, delegate(PopupActionButton a)
                    {
                        m_debug.LogError("TitleScene PEER_DISCONNECT");
                        AppMonoManagerBase<PanelManager>.instance.BackTo("TitleScene/MainMenuPanel");
                    });
                    return true;
                }

        }
        return false;
    }
    #endregion
}
