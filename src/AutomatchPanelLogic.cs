/*
 * Runs the automatch waiting panel. Initialize finds the UI children, subscribes to the
 * back-button confirmation and the static NetworkBase connect event, and shows a stored or newly
 * drawn achievement objective. Update sends one join or match request once the network interface
 * is initialized, then keeps the hourglass spinning until a peer is ready. OnConnectAction turns
 * connect events into check-mark textures, a bot or network game start, or an error popup that
 * returns to the multiplayer lobby panel. Uninitialize removes the static event handler and
 * detaches the back-button panel.
 */
using UnityEngine;
using Pelsatia;
using BellesWar;

public class AutomatchPanelLogic : PanelLogicBase
{
  /// <summary>
  /// Matchmaking phases: only START_MATCHMAKING makes Update send a request, and only WAITING_MATCH
  /// lets a timeout pick between a bot game and failure.
  /// </summary>
  enum Mode
  {
    START_MATCHMAKING,
    WAITING_MATCH,
    MATCH_FOUND,
    MATCH_START,
    MATCH_FAILED
  }

  private TitleSceneController m_sceneController;
  private Mode m_mode;
  /// <summary>
  /// Set only by PEER_READY; while false, Update keeps restarting the hourglass animation.
  /// </summary>
  private bool m_peerConnected;

  private GameObject m_connectConnectedTexture;
  private GameObject m_connectWaitingTexture;
  private GameObject m_connectReadyTexture;

  //objective
  private GameObject  m_mpLobbyObjective; //panel
  private UITexture   m_mpLobbyObjectiveIcon;
  private UILabel     m_mpLobbyObjectiveDescription;
  private UILabel     m_mpLobbyObjectiveProgressLabel;
  private UISlider    m_mpLobbyObjectiveProgressBar;

  private GameObject m_connectHourglassTexture;

  private GameObject m_backButtonPanel;

  public override void Initialize()
  {
    LoadAssetBundleTextures();

    // Analytics for game setup are reported only while the play count is below one.
    if (coreInterface.GetPlays() < 1)
    {
      // Analytics
      AnalyticsManager.instance.AppFlowGameSetup();
    }

    audioManager.Stop(AudioFeature.MUSIC);
    audioManager.Play(AudioClipGroupName.VO_SFX_HORSE_GALLOP);

    // Assumes an object named SceneController with a TitleSceneController exists; otherwise
    // GetComponent is called on null.
    m_sceneController = GameObject.Find("SceneController").GetComponent<TitleSceneController>();

    m_backButtonPanel = Attach("TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);

    //objective
    m_mpLobbyObjective            = transform.Find("Objective").gameObject;
    m_mpLobbyObjectiveIcon        = m_mpLobbyObjective.transform.Find("ObjectiveIconTexture").GetComponent<UITexture>();
    m_mpLobbyObjectiveDescription = m_mpLobbyObjective.transform.Find("ObjectiveDescriptionLabel").GetComponent<UILabel>();
    m_mpLobbyObjectiveProgressLabel = m_mpLobbyObjective.transform.Find("ProgressLabel").GetComponent<UILabel>();
    m_mpLobbyObjectiveProgressBar = m_mpLobbyObjective.transform.Find("Progress Bar").GetComponent<UISlider>();

    m_connectHourglassTexture = transform.Find("HourGlass").gameObject;
    m_connectConnectedTexture = transform.Find("ConnectedSprite").gameObject;
    m_connectWaitingTexture = transform.Find("WaitingSprite").gameObject;
    m_connectReadyTexture = transform.Find("ReadyForWarSprite").gameObject;

    m_backButtonPanel.GetComponent<BackButtonPanelLogic>().confirmationEvent += OnBackClicked;
    // The event is static, so it keeps a reference to this panel until Uninitialize removes the
    // handler.
    NetworkBase.s_connectEvent += OnConnectAction;

    // initialize variables
    m_mode = Mode.START_MATCHMAKING;
    m_peerConnected = false;

    SetupObjective();
  }

  /// <summary>
  /// Reuses the objective id saved in the profile unless it is missing or completed, otherwise
  /// draws a random one and saves its id, or an empty string when none is available. With no
  /// registered user, the objective panel is hidden.
  /// </summary>
  private void SetupObjective()
  {
    AchievementUser user = AchievementManager.instance.registeredUser;

    AchievementItem item = null;

    if (user != null)
    {
      //check if our objective has already been set
      string objectiveId = ProfileManager.instance.GetString(ProfileEnum.OBJECTIVE_ID);
      if (!string.IsNullOrEmpty(objectiveId))
      {
        item = user.GetItemId(objectiveId);

        //if it's already completed, then null this item out
        if ( item != null && item.complete ) item = null;
      }

      if (item == null)
      {
        item = AchievementManager.instance.GetRegisteredRandomObjective();
        if (item != null)
          ProfileManager.instance.SetString(ProfileEnum.OBJECTIVE_ID, item.id);
        else
          ProfileManager.instance.SetString(ProfileEnum.OBJECTIVE_ID, string.Empty);

        ProfileManager.instance.Save();
      }
    }

    if ( item != null )
    {
      m_mpLobbyObjective.SetActive(true);
      m_mpLobbyObjectiveIcon.mainTexture = item.icon;
      m_mpLobbyObjectiveIcon.MarkAsChanged();
      m_mpLobbyObjectiveDescription.text = item.unearnedText;
      m_mpLobbyObjectiveDescription.MarkAsChanged();
      // Progress is a fraction of threshold, truncated by the cast: threshold 10 and progress 0.35
      // give 3, shown as "3/10", while the slider gets 0.35 directly.
      int currentProgress = (int)(item.threshold * item.progress);

      string progressLabelText = currentProgress + "/" + item.threshold;
      m_mpLobbyObjectiveProgressLabel.text = progressLabelText;
      m_mpLobbyObjectiveProgressLabel.MarkAsChanged();

      m_mpLobbyObjectiveProgressBar.sliderValue = item.progress;
      m_mpLobbyObjectiveProgressBar.ForceUpdate();
    }
    else
    {
      NGUITools.SetActive(m_mpLobbyObjective, false);
    }

    // Runs even without a user: a pending sent invitation uses the minimum bet, anything else the
    // automatic bet.
    CurrencyManager.instance.gameBetType = (RematchManager.invitationState == InvitationState.INVITE) ? CurrencyManager.GameBetType.MIN_BET : CurrencyManager.GameBetType.AUTO;
  }

  void Update()
  {
    // Until the interface is initialized the mode stays START_MATCHMAKING, so the request is
    // simply sent on a later frame.
    if (!networkConnectInterface.isInitialized) return;

    switch (m_mode)
    {
      case Mode.START_MATCHMAKING:

        // A player answering an invitation joins the existing match; everyone else requests a new
        // one.
        if (RematchManager.invitationState == InvitationState.RESPOND)
        {
          networkConnectInterface.JoinMatch();
        }
        else
        {
          networkConnectInterface.RequestMatch();
        }
        // Leaving START_MATCHMAKING here ensures the request is sent only once.
        m_mode = Mode.WAITING_MATCH;

        break;

      //rotate the hourglass while waiting for the peer
      default:
        // Covers every mode after the request, including MATCH_FAILED, as long as no peer is
        // ready.
        if (!m_peerConnected && !m_connectHourglassTexture.animation.isPlaying)
        {
          m_connectHourglassTexture.animation.Play();
        }
        break;
    }
  }


  public override void Uninitialize()
  {
    NetworkBase.s_connectEvent -= OnConnectAction;

    Detach(ref m_backButtonPanel, "TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
  }

  /// <summary>
  /// Forces the title scene state to NONE first; with a pending sent invitation, the popup's OK
  /// button cancels the invitation, clears its data and returns to the lobby, while its BACK button
  /// has no handler.
  /// </summary>
  private void OnBackClicked()
  {
    m_sceneController.state.ForceState(TitleSceneState.NONE);
    if (RematchManager.invitationState == InvitationState.INVITE)
    {
      string message = ConfigManager.instance.m_stringData.m_rematchCancelTitleText;
      string description = ConfigManager.instance.m_stringData.m_rematchCancelDialogueText;

      PanelManager.instance.ShowNormalPopup(
        message,
        description,
        PopupButtonType.BACK,
        null, 
        PopupButtonType.OK,
        delegate(PopupActionButton a)
        {
          GlobalManager.instance.networkBase.CancelInvitation();
          RematchManager.ClearInvitationData();

          PanelManager.instance.BackTo("TitleScene/MPLobbyPanel", UIAnchor.Side.Center);
        });
    }
    else
    {
      PanelManager.instance.Back();
    }
  }

  /// <summary>
  /// Returns true for every event it handles and false otherwise.
  /// </summary>
  bool OnConnectAction( ConnectEvent action, Parameters parameters )
  {
    // Without an available account, any incoming event is handled as a connection failure.
    if (!AccountManager.isAccountAvailable)
      action = ConnectEvent.CONNECT_FAILED;

    GameConfig gameConfig = ConfigManager.instance.gameConfig;
    StringConfig stringConfig = ConfigManager.instance.m_stringData;

    UITexture connectedTexture = m_connectConnectedTexture.GetComponent<UITexture>();
    UITexture readyTexture = m_connectReadyTexture.GetComponent<UITexture>();

    switch (action)
    {
      case ConnectEvent.CONNECT_CANCELLED:
        Debug.Log("Connect cancel received");

        PanelManager.instance.BackTo("TitleScene/MPLobbyPanel", UIAnchor.Side.Center);
        return true;

      case ConnectEvent.CONNECT_FAILED:
        GlobalManager.instance.networkBase.CancelInvitation();
        RematchManager.ClearInvitationData();
        Debug.LogError("Connect failure received");

        AnalyticsManager.instance.MultiplayerConnectionFailAuto();

        PanelManager.instance.ShowNormalPopup(
          stringConfig.m_errConnectionFailureTitle,
          stringConfig.m_errConnectionFailureMsg,
          PopupButtonType.OK,
          delegate(PopupActionButton a)
          {
            PanelManager.instance.BackTo("TitleScene/MPLobbyPanel", UIAnchor.Side.Center);
          });

        return true;

      case ConnectEvent.CONNECT_TIMEOUT:
        
        // A timeout arriving after a peer connected or the match already started or failed is
        // ignored.
        if ( m_mode != Mode.WAITING_MATCH ) return true;

        // The inviting player always gets a bot opponent on timeout.
        if (RematchManager.invitationState == InvitationState.INVITE )
        {
          m_mode = Mode.MATCH_START;

          connectedTexture.mainTexture = PanelManager.instance.GetTexture("BW_check_icon_SD");

          m_sceneController.BotNetworking();
          m_sceneController.loadingState.SetState(GameOpponent.Style.NETWORK_BOT);

           AnalyticsManager.instance.MultiplayerConnectionAI();
        }
        else
        {

          int peerConnects = GlobalManager.instance.consecutivePeerConnects;
          // The chance grows with consecutive peer connects n as n/(n+1): 0 for n=0, 0.75 for n=3.
          float matchChance = (float)peerConnects / (float)(peerConnects + 1);

          // Above the configured limit, up to 0.25 is taken off at random: with a limit of 0.6,
          // n=3 gives 0.75, and a draw of 0.2 brings it to 0.55, which starts a bot game.
          if (matchChance > gameConfig.m_botMatchChance)
          {
            // Seeded from the clock's tick count cast to int.
            System.Random rnd = new System.Random((int)System.DateTime.Now.Ticks);
            matchChance -= (float)rnd.NextDouble() * 0.25f;
          }

          // With n=0 the chance is 0, so a non-negative limit always gives a bot game.
          if (matchChance <= gameConfig.m_botMatchChance)
          {
            m_mode = Mode.MATCH_START;
            UITexture waitingTexture = m_connectWaitingTexture.GetComponent<UITexture>();
            waitingTexture.mainTexture = PanelManager.instance.GetTexture("BW_check_icon_SD");

            connectedTexture.mainTexture = PanelManager.instance.GetTexture("BW_check_icon_SD");
            readyTexture.mainTexture = PanelManager.instance.GetTexture("BW_check_icon_SD");

            m_sceneController.BotNetworking();
            m_sceneController.loadingState.SetState(GameOpponent.Style.NETWORK_BOT);

            AnalyticsManager.instance.MultiplayerConnectionAI();
          }
          else
          {
            m_mode = Mode.MATCH_FAILED;
            // Resetting the counter makes the next timeout start again from a chance of 0.
            GlobalManager.instance.ClearConsecutivePeerConnects();


            AnalyticsManager.instance.MultiplayerConnectionFailAuto();

            PanelManager.instance.ShowNormalPopup(
              stringConfig.m_errConnectTimeOutTitle,
              stringConfig.m_errConnectTimeOutMsg,
              PopupButtonType.OK,
              delegate(PopupActionButton a)
              {
                PanelManager.instance.BackTo("TitleScene/MPLobbyPanel", UIAnchor.Side.Center);
              });
          }
        }
        return true;

      case ConnectEvent.PEER_CONNECT:
        m_mode = Mode.MATCH_FOUND;
        
        UITexture waitingTexture2 = m_connectWaitingTexture.GetComponent<UITexture>();
        waitingTexture2.mainTexture = PanelManager.instance.GetTexture("BW_check_icon_SD");

        // Moves the still-spinning hourglass onto the now-checked waiting sprite.
        m_connectHourglassTexture.transform.localPosition = waitingTexture2.transform.localPosition;

        return true;

      //enable ready for war texture
      case ConnectEvent.PEER_READY:
        // Setting this flag stops Update from restarting the hourglass.
        m_peerConnected = true;
        m_mode = Mode.MATCH_START;

        connectedTexture.mainTexture = PanelManager.instance.GetTexture("BW_check_icon_SD");
        readyTexture.mainTexture = PanelManager.instance.GetTexture("BW_check_icon_SD");

        AnalyticsManager.instance.MultiplayerConnectionAuto();

        // Starts loading a real network game, unlike the NETWORK_BOT style used for timeouts.
        m_sceneController.loadingState.SetState(GameOpponent.Style.NETWORK);

        return true;

    }

    // Other events are left unhandled and return false.
    return false;
  }
}
