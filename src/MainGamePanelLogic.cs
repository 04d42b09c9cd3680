/*
 * Coordinates the in-game panel layout from scene state changes. Initialize attaches the
 * achievement popdown and both tutorial panels, gives the tutorial display its hand and warning
 * panels, then subscribes to the START and END events of several scene states, to the pause and
 * resume broadcasts and to dead-man activation. Later panels come and go with the states: the
 * betting panel on bet start; the input, placard and HUD panels when the ready state ends; the
 * versus panel on the panel manager's stack; and the pause buttons around war and game results.
 * Uninitialize removes each subscription and detaches the panels, skipping those still null.
 */
using UnityEngine;
using Pelsatia;
using BellesWar;

public class MainGamePanelLogic : Pelsatia.PanelLogicBase
{
    private TutorialDisplay m_tutorialDisplay;

    private GameObject m_achievementPanel;
    private GameObject m_weaponInputPanel;
    private GameObject m_deckInputPanel;
    private GameObject m_pauseButtonPanel;
    private GameObject m_hudPanel;
    private GameObject m_hudLeftPanel;
    private GameObject m_hudRightPanel;
    private GameObject m_tutorialPanelLeft;
    private GameObject m_tutorialPanelRight;
    private GameObject m_cardInputPanel;
    private GameObject m_mpPausePanel;
    private GameObject m_deadManPromptPanel;
    private GameObject m_deadManIntroPanel;
    private GameObject m_bettingPanel;
    private GameSceneController m_sceneController;

    public override void Initialize()
    {
        m_sceneController = GameObject.Find("SceneController").GetComponent<GameSceneController>();

        // Attach common panels
        m_achievementPanel = AppMonoManagerBase<Pelsatia.PanelManager>.instance.Attach(gameObject, null, "Common/AchievementPopdownPanel",
                                                                                       UIAnchor.Side.Center);

        AchievementPanel achievementPanelLogic = m_achievementPanel.GetComponent<AchievementPanel>();
        // The achievement manager is handed the popdown's logic component, so the popdown must be
        // attached before Init runs.
        AppManagerBase<AchievementManager>.instance.Init(achievementPanelLogic);

        m_tutorialDisplay = GameObject.Find("TutorialController").GetComponent<TutorialDisplay>();

        m_tutorialPanelLeft = this.Attach("BellsWarScene/TutorialPanelLeft", UIAnchor.Side.TopLeft);
        m_tutorialPanelRight = this.Attach("BellsWarScene/TutorialPanelRight", UIAnchor.Side.TopRight);

        // The tutorial display's hand and warning panels are assigned here, before its Initialize
        // call below.
        m_tutorialDisplay.m_handDisplay = m_tutorialPanelLeft.transform.Find("TutorialDisplayHand").GetComponent<TutorialDisplayPanel>();
        m_tutorialDisplay.m_warningDisplay = m_tutorialPanelRight.transform.Find("TutorialDisplayWarning").GetComponent<TutorialDisplayPanel>();

        m_tutorialDisplay.Initialize();

        // Hook up the state controls
        m_sceneController.readyState.RegisterStateEvent(OnReadyStateStart, StateEventType.START);
        m_sceneController.readyState.RegisterStateEvent(OnReadyStateEnd, StateEventType.END);

        m_sceneController.gameResultState.RegisterStateEvent(OnGameResultStateStart, StateEventType.START);

        m_sceneController.warResultState.RegisterStateEvent(OnStartupWarResultState, StateEventType.START);
        m_sceneController.warResultState.RegisterStateEvent(OnShutdownWarResultState, StateEventType.END);

        m_sceneController.versusState.RegisterStateEvent(OnStartupVersusState, StateEventType.START);
        m_sceneController.versusState.RegisterStateEvent(OnShutdownVersusState, StateEventType.END);

        m_sceneController.deadManIntroState.RegisterStateEvent(OnDeadManIntroStateStart, StateEventType.START);
        m_sceneController.deadManIntroState.RegisterStateEvent(OnDeadManIntroStateEnd, StateEventType.END);

        m_sceneController.handWaitState.RegisterStateEvent(OnHandWaitStateEnd, StateEventType.END);

        m_sceneController.betState.RegisterStateEvent(OnStartupBetState, StateEventType.START);
        m_sceneController.betState.RegisterStateEvent(OnShutdownBetState, StateEventType.END);

        m_sceneController.BroadcastPauseGame += OnPauseGame;
        m_sceneController.BroadcastResumeGame += OnResumeGame;

        // Dead-man activation comes from the controller singleton rather than from a scene state
        // event.
        DeadManController.instance.RegisterDeadManActivateEvent(OnDeadManHandActivate);
    }

    void OnHandWaitStateEnd(Parameters p)
    {
        // Uses the placard panel, which exists only after the ready state has ended; the player
        // gets the placard when the opponent has reached its streak and time is not yet up.
        if(DeadManController.instance.OpponentReachedStreak() && !m_sceneController.isTimeUp(m_sceneController.elapsedTime))
        {
            m_deadManPromptPanel.GetComponent<DeadManPlacardPanelLogic>().InitForPlayer();
        }   
    }

    void OnDeadManHandActivate()
    {
        // Only activations made by the opponent are handled here.
        if(DeadManController.instance.whoActivate != Player.Who.OPPONENT)
            return;

        // The opponent's placard is shown only while the placard has not already been used.
        if(m_deadManPromptPanel.GetComponent<DeadManPlacardPanelLogic>().placardStatus != PlacardStatus.USED)
        {
            m_deadManPromptPanel.GetComponent<DeadManPlacardPanelLogic>().InitForOpponent();
        }
    }

    /// <summary>
    /// Reached through the placard panel's PlacardThrownAction, which is subscribed when the ready
    /// state ends.
    /// </summary>
    void OnDeadManHandStart()
    {
        m_sceneController.gameTable.OnDeadManEnabled();
    }

    void OnResumeGame()
    {
        // A single-player pause is a panel pushed on the panel manager, so resuming pops it with
        // Back; multiplayer uses an attached panel, which is detached here if present.
        if(coreInterface.opponent.isMultiplayer == false)
        {
            // Back runs only while the state still reports paused, the counterpart of the push
            // condition in OnPauseGame.
            if(m_sceneController.state.isPaused == true)
            {
                AppMonoManagerBase<Pelsatia.PanelManager>.instance.Back();
            }
        }
        else if(m_mpPausePanel != null)
        {
            this.Detach(ref m_mpPausePanel, "BellsWarScene/MultiPlayerPauseButtonPanel", UIAnchor.Side.Center);
        }
    }

    void OnPauseGame()
    {
        if(coreInterface.opponent.isMultiplayer == false)
        {
            if(m_sceneController.state.isPaused == false)
            {
                AppMonoManagerBase<Pelsatia.PanelManager>.instance.Push("BellsWarScene/CenterPausePanel", UIAnchor.Side.Center, true);
            }
        }
        else
        {
            // In multiplayer the pause broadcast toggles the attached pause panel: attach when
            // absent, detach when present.
            if(m_mpPausePanel == null)
            {
                m_mpPausePanel = this.Attach("BellsWarScene/MultiPlayerPauseButtonPanel", UIAnchor.Side.Center);
            }
            else
            {
                this.Detach(ref m_mpPausePanel, "BellsWarScene/MultiPlayerPauseButtonPanel", UIAnchor.Side.Center);
            }
        }
    }

    void OnStartupVersusState(Parameters p)
    {
        // Pushed on the panel manager and removed by the Back call in OnShutdownVersusState.
        AppMonoManagerBase<Pelsatia.PanelManager>.instance.Push("BellsWarScene/CenterVersusPanel", UIAnchor.Side.Center, true);
    }

    void OnShutdownVersusState(Parameters p)
    {
        AppMonoManagerBase<Pelsatia.PanelManager>.instance.Back();
    }

    void OnStartupBetState(Parameters p)
    {
        m_bettingPanel = this.Attach("BellsWarScene/BettingPanel", UIAnchor.Side.Center);
    }

    /// <summary>
    /// The betting panel stays attached here; OnReadyStateStart detaches it.
    /// </summary>
    void OnShutdownBetState(Parameters p)
    {
    }

    void OnStartupWarResultState(Parameters p)
    {
        // Pause buttons are hidden while the war result is shown and restored by ShowPause when
        // that state ends.
        HidePause();
    }

    void OnShutdownWarResultState(Parameters p)
    {
        ShowPause();
    }

    void OnDeadManIntroStateStart(Parameters p)
    {
        // The game table is told the dead-man round has started before the intro panel is attached
        // and activated.
        m_sceneController.gameTable.OnDeadManRoundStart();

        m_deadManIntroPanel = this.Attach("BellsWarScene/DeadManIntroPanel", UIAnchor.Side.Center);
        m_deadManIntroPanel.GetComponent<DeadManIntroPanelLogic>().Activate(Pelsatia.PanelActivation.ACTIVATE);
    }

    void OnDeadManIntroStateEnd(Parameters p)
    {
        this.Detach(ref m_deadManIntroPanel, "BellsWarScene/DeadManIntroPanel", UIAnchor.Side.Center);
    }

    void OnGameResultStateStart(Parameters p)
    {
        HidePause();
    }

    void OnReadyStateStart(Parameters p)
    {
        // Null when no bet state has attached the betting panel.
        if(m_bettingPanel != null)
        {   
            this.Detach(ref m_bettingPanel, "BellsWarScene/BettingPanel", UIAnchor.Side.Center);
        }
    }

    void OnReadyStateEnd(Parameters p)
    {
        // Attach other panels
        m_weaponInputPanel = this.Attach("BellsWarScene/WeaponInputPanel", UIAnchor.Side.BottomRight);
        m_deckInputPanel = this.Attach("BellsWarScene/DeckInputPanel", UIAnchor.Side.Center);
        m_deadManPromptPanel = this.Attach("BellsWarScene/DeadManPlacardPanel", UIAnchor.Side.Center);
        // Throwing the placard triggers OnDeadManHandStart, which enables dead-man play on the
        // game table.
        m_deadManPromptPanel.GetComponent<DeadManPlacardPanelLogic>().PlacardThrownAction += OnDeadManHandStart;
        m_deadManPromptPanel.GetComponent<DeadManPlacardPanelLogic>().Activate(Pelsatia.PanelActivation.ACTIVATE);

        ShowPause();

        m_hudPanel = this.Attach("BellsWarScene/HudPanel", UIAnchor.Side.Top);
        m_hudLeftPanel = this.Attach("BellsWarScene/HudLeftPanel", UIAnchor.Side.TopLeft);
        m_hudRightPanel = this.Attach("BellsWarScene/HudRightPanel", UIAnchor.Side.TopRight);

        // The HUD is reset only after the three HUD panels have been attached.
        m_sceneController.ResetHUD();
    }

    private void ShowPause()
    {
        m_pauseButtonPanel = this.Attach("BellsWarScene/PauseButtonPanel", UIAnchor.Side.BottomLeft);

        // Multiplayer games show a second, centred pause panel alongside the bottom-left pause
        // button.
        if(coreInterface.opponent.isMultiplayer == true)
        {
            m_mpPausePanel = this.Attach("BellsWarScene/MultiPlayerPauseButtonPanel", UIAnchor.Side.Center);
        }
    }

    private void HidePause()
    {
        // Detach takes the field by ref, so it can update the stored reference.
        this.Detach(ref m_pauseButtonPanel, "BellsWarScene/PauseButtonPanel", UIAnchor.Side.BottomLeft);

        if(coreInterface.opponent.isMultiplayer == true && m_mpPausePanel != null)
        {
            this.Detach(ref m_mpPausePanel, "BellsWarScene/MultiPlayerPauseButtonPanel", UIAnchor.Side.Center);
        }
    }

    public override void Uninitialize()
    {   
        m_sceneController.readyState.UnregisterStateEvent(OnReadyStateStart, StateEventType.START);
        m_sceneController.readyState.UnregisterStateEvent(OnReadyStateEnd, StateEventType.END);

        m_sceneController.gameResultState.UnregisterStateEvent(OnGameResultStateStart, StateEventType.START);

        m_sceneController.warResultState.UnregisterStateEvent(OnStartupWarResultState, StateEventType.START);
        m_sceneController.warResultState.UnregisterStateEvent(OnShutdownWarResultState, StateEventType.END);

        m_sceneController.versusState.UnregisterStateEvent(OnStartupVersusState, StateEventType.START);
        m_sceneController.versusState.UnregisterStateEvent(OnShutdownVersusState, StateEventType.END);

        m_sceneController.deadManIntroState.UnregisterStateEvent(OnDeadManIntroStateStart, StateEventType.START);
        m_sceneController.deadManIntroState.UnregisterStateEvent(OnDeadManIntroStateEnd, StateEventType.END);

        m_sceneController.handWaitState.UnregisterStateEvent(OnHandWaitStateEnd, StateEventType.END);

        m_sceneController.betState.UnregisterStateEvent(OnStartupBetState, StateEventType.START);
        m_sceneController.betState.UnregisterStateEvent(OnShutdownBetState, StateEventType.END);

        // Also clears the action on the dead-man check state, although Initialize registers
        // nothing there.
        m_sceneController.deadManCheckState.UregisterDeadManCheckStateAction();

        DeadManController.instance.UnregisterDeadManActivateEvent(OnDeadManHandActivate);

        m_sceneController.BroadcastPauseGame -= OnPauseGame;
        m_sceneController.BroadcastResumeGame -= OnResumeGame;

        this.Detach(ref m_achievementPanel, "Common/AchievementPopdownPanel", UIAnchor.Side.Center);

        this.Detach(ref m_tutorialPanelLeft, "BellsWarScene/TutorialPanelLeft", UIAnchor.Side.TopLeft);
        this.Detach(ref m_tutorialPanelRight, "BellsWarScene/TutorialPanelRight", UIAnchor.Side.TopRight);

        this.Detach(ref m_deadManPromptPanel, "BellsWarScene/DeadManPlacardPanel", UIAnchor.Side.Center);
        this.Detach(ref m_weaponInputPanel, "BellsWarScene/WeaponInputPanel", UIAnchor.Side.BottomRight);
        this.Detach(ref m_deckInputPanel, "BellsWarScene/DeckInputPanel", UIAnchor.Side.Center);
        this.Detach(ref m_hudPanel, "BellsWarScene/HudPanel", UIAnchor.Side.Top);
        this.Detach(ref m_hudLeftPanel, "BellsWarScene/HudLeftPanel", UIAnchor.Side.TopLeft);
        this.Detach(ref m_hudRightPanel, "BellsWarScene/HudRightPanel", UIAnchor.Side.TopRight);

        // These three panels exist only after particular states have run, so each is detached only
        // when it is non-null.
        if(m_pauseButtonPanel != null)
        {
            this.Detach(ref m_pauseButtonPanel, "BellsWarScene/PauseButtonPanel", UIAnchor.Side.BottomLeft);
        }
        if(m_mpPausePanel != null)
        {
            this.Detach(ref m_mpPausePanel, "BellsWarScene/MultiPlayerPauseButtonPanel", UIAnchor.Side.Center);
        }
        if(m_bettingPanel != null)
        {
            this.Detach(ref m_bettingPanel, "BellsWarScene/BettingPanel", UIAnchor.Side.Center);
        }
    }
}
