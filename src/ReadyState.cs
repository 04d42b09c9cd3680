/*
 * Runs the ready countdown that opens a match. Startup reads both players' bets and reports the
 * bet to listeners, taking the lower of the two in MIN_BET games. It then deducts the bet from the
 * purse through a coroutine and plays the ReadySetGo sequence. Pause and resume broadcasts pause
 * or replay the sequence until it completes. When it completes, the state hands off to the draw
 * input state.
 */
using UnityEngine;
using BellesWar;
using Pelsatia;

public class ReadyState : StateBase<GameSceneState>
{
    private ReadySetGoSequence  m_readySetGo    = null;
    private GameSceneController m_sceneController = null;

    private float               m_timer         = 0.0f;
    private float               m_timerPrev     = 0.0f;


    //--------------------------------------------------------------------------

    public ReadyState(GameSceneController sceneController, GameSceneState identifier)
        : base(sceneController.interfaces, sceneController, identifier)
    {
        m_sceneController = sceneController;
    }

    public void SetAi()
    {
        Parameters parameters = new Parameters();
        // The AI opponent always bets the MAXIMUM bet amount.
        parameters.AddInt("betAmount", CurrencyManager.instance.GetBetAmount(BetType.MAXIMUM));

        scene.state.SetStateAi(GetIdentifier(), parameters);
    }

    public void SetState(int betAmount)
    {
        Parameters parameters = new Parameters();
        parameters.AddInt("betAmount", betAmount);

        scene.state.SetState(GetIdentifier(), parameters);
    }

    public override void Startup(Parameters localParameters, Parameters remoteParameters)
    {
        int localBet = 0;
        // A missing bet reads as 0.
        localParameters.GetInt("betAmount", out localBet, 0);

        int remoteBet = 0;
        remoteParameters.GetInt("betAmount", out remoteBet, 0);

        // In MIN_BET games the lower bet is used, both for the listeners and for the purse
        // deduction below.
        if (CurrencyManager.instance.gameBetType == CurrencyManager.GameBetType.MIN_BET)
        {
            localBet = Mathf.Min(localBet, remoteBet);
        }

        if (m_stateStartEvent != null)
        {
            Parameters parameters = new Parameters();
            parameters.AddInt("betAmount", localBet);
            m_stateStartEvent(parameters);
        }

        CoroutineTracker tracker = AppMonoManagerBase<CoroutineManager>.instance.CreateTracker(CoroutineManager.LogLevel.NONE);
        // Passes the bet as a negative amount to UpdatePurse, through a coroutine tracker with
        // logging turned off.
        AppMonoManagerBase<CoroutineManager>.instance.AddCoroutine(tracker, -localBet, 0, CurrencyManager.instance.UpdatePurse);

        // The ready analytics event fires only before the first play is counted.
        if (interfaces.core.GetPlays() < 1)
        {
            AppManagerBase<AnalyticsManager>.instance.AppFlowGameReady();
        }

        m_readySetGo = GameObject.Find("ReadySetGoSequence").GetComponent<ReadySetGoSequence>();
        // These subscriptions are removed in Shutdown. Without that, every re-entry would add
        // another pair of handlers.
        m_sceneController.BroadcastPauseGame += OnGamePause;
        m_sceneController.BroadcastResumeGame += OnGameResume;

        m_readySetGo.SequenceComplete = HandleSequenceComplete;
        m_readySetGo.Play();
    }

    private void OnGamePause()
    {
        // Once the sequence is complete, pause and resume no longer affect it.
        if (!m_readySetGo.isComplete)
        {
            m_readySetGo.Pause();
        }
    }

    private void OnGameResume()
    {
        if (!m_readySetGo.isComplete)
        {
            m_readySetGo.Play();
        }
    }

    public override void Shutdown()
    {
        m_sceneController.BroadcastPauseGame -= OnGamePause;
        m_sceneController.BroadcastResumeGame -= OnGameResume;
    }

    public override void RunGui()
    {
    }

    public override void RunUpdate(float deltaTime)
    {
    }

    private void HandleSequenceComplete()
    {
        // The game music and the move to draw input happen only when an end listener is
        // registered.
        if (m_stateEndEvent != null)
        {
            m_stateEndEvent(null);
            interfaces.audio.Play(AudioClipGroupName.MUSIC_GAME);

            if (interfaces.core.opponent.isAi)
            {
                m_sceneController.drawInputState.SetAi();
            }

            m_sceneController.drawInputState.SetState();
        }
    }

    public override void HideUI()
    {
    }
}
