/*
 * Runs the end of a match. Startup reconciles the result and scores each side reported, credits
 * the win, loss or tie to both players, and logs an analytics checkpoint. RunUpdate then moves
 * through three phases in order: it waits for the configured result delay and starts the timeout
 * clip for time endings, starts the fade once that clip has stopped, and after the fade time
 * disconnects, clears panels and loads the next scene. The flags m_delayEnded, m_fadeStarted and
 * m_loadStarted let each phase run only once. Startup resets all of them.
 */
using UnityEngine;
using Pelsatia;
using BellesWar;

public class GameResultState : StateBase<GameSceneState>
{
    /// <summary>
    /// Passed as the points value to AddScore, together with GameResultIndex.MAX, when one side
    /// wins by cards.
    /// </summary>
    public const int WIN_ALL_POINTS = 0;

    /// <summary>
    /// Each side reports its result from its own point of view, so the two reports agree when a
    /// local WIN_* pairs with a remote LOSE_*, or when both report DRAW.
    /// </summary>
    public enum Result
    {
        WIN_CARDS,
        WIN_TIME,
        LOSE_CARDS,
        LOSE_TIME,
        DRAW,
    }

    private GameSceneController m_sceneController    = null;
    private Result              m_localResult        = Result.DRAW;
    private Result              m_remoteResult       = Result.DRAW;
    private int                 m_localPlayerScore   = 0;
    private int                 m_localOpponentScore = 0;
    /// <summary>
    /// The remote values come from the opponent's parameters, so m_remotePlayerScore is the
    /// opponent's own score as the opponent reported it.
    /// </summary>
    private int                 m_remotePlayerScore  = 0;
    private int                 m_remoteOpponentScore= 0;

    /// <summary>
    /// Counts up toward the result delay. It is reset to 0 when the fade starts and then times the
    /// fade.
    /// </summary>
    private float               m_timer              = 0.0f;
    private float               m_fadeTime           = 0.0f;
    private bool                m_fadeStarted        = false;
    private bool                m_delayEnded         = false;
    private bool                m_loadStarted        = false;
    /// <summary>
    /// Holds the clip the fade waits on. It stays NONE for card endings because no clip is started
    /// for them.
    /// </summary>
    private GameSwfAnims        m_resultIndex        = GameSwfAnims.NONE;

    //--------------------------------------------------------------------------

    public GameResultState(GameSceneController sceneController, GameSceneState identifier)
        : base(sceneController.interfaces, sceneController, identifier)
    {
        m_sceneController = sceneController;
    }

    /// <summary>
    /// Builds the same parameters as SetState, but submits them through SetStateAi as the AI
    /// opponent's report.
    /// </summary>
    public void SetAi(Result result, int playerScore, int opponentScore)
    {
        Parameters parameters = new Parameters();

        parameters.Add<Result>("result", result);
        parameters.AddInt("pscore", playerScore);
        parameters.AddInt("oscore", opponentScore);

        scene.state.SetStateAi(GetIdentifier(), parameters);
    }

    public void SetState(Result result, int playerScore, int opponentScore)
    {
        Parameters parameters = new Parameters();

        parameters.Add<Result>("result", result);
        parameters.AddInt("pscore", playerScore);
        parameters.AddInt("oscore", opponentScore);

        scene.state.SetState(GetIdentifier(), parameters);
    }

    public override void Startup(Parameters localParameters, Parameters remoteParameters)
    {
        // Read on every Startup, so a change to the config takes effect from the next match end.
        m_fadeTime = AppManagerBase<ConfigManager>.instance.gameConfig.m_fadeTimer;

        // The labels "player" and "opponent" only name the side in the parse warning.
        ParsePlayer(localParameters, out m_localResult, out m_localPlayerScore, out m_localOpponentScore, "player");
        ParsePlayer(remoteParameters, out m_remoteResult, out m_remotePlayerScore, out m_remoteOpponentScore, "opponent");

        // A local win is accepted only if the remote side reports a loss. Any other pairing falls
        // back to a draw.
        if (m_localResult == Result.WIN_CARDS || m_localResult == Result.WIN_TIME)
        {
            if (m_remoteResult == Result.LOSE_CARDS || m_remoteResult == Result.LOSE_TIME)
            {

                // if I broke their health, then I get full points!
                if (m_localResult == Result.WIN_CARDS)
                {
                    m_sceneController.player.AddScore(WIN_ALL_POINTS, GameResultIndex.MAX);
                }

                AppManagerBase<AnalyticsManager>.instance.RegisterCheckpoint("LocalWin");
                m_sceneController.player.SetGameResult(PlayerGameResult.WIN);
                m_sceneController.opponent.SetGameResult(PlayerGameResult.LOSS);
            }
            else
            {
                Debug.LogWarning("GameResult mismatch: "+m_localResult+"/"+m_remoteResult);
                m_localResult = m_remoteResult = Result.DRAW;
                // Mismatched reports average all four scores and give the result to everyone. For
                // example, with scores 10, 5, 6 and 9 the sum is 30, and integer division by 4
                // gives 7 for each of the four.
                int averageScore = (m_localPlayerScore + m_localOpponentScore + m_remotePlayerScore + m_remoteOpponentScore) / 4;
                m_localPlayerScore = m_localOpponentScore = m_remotePlayerScore = m_remoteOpponentScore = averageScore;
            }
        }
        else if (m_localResult == Result.LOSE_CARDS || m_localResult == Result.LOSE_TIME)
        {
            if (m_remoteResult == Result.WIN_CARDS || m_remoteResult == Result.WIN_TIME)
            {

                // if they broke my health, then they get full points!
                if (m_remoteResult == Result.WIN_CARDS)
                {
                    m_sceneController.opponent.AddScore(WIN_ALL_POINTS, GameResultIndex.MAX);
                }

                AppManagerBase<AnalyticsManager>.instance.RegisterCheckpoint("LocalLose");
                m_sceneController.player.SetGameResult(PlayerGameResult.LOSS);
                m_sceneController.opponent.SetGameResult(PlayerGameResult.WIN);
            }
            else
            {
                Debug.LogWarning("GameResult mismatch: "+m_localResult+"/"+m_remoteResult);
                m_localResult = m_remoteResult = Result.DRAW;
                int averageScore = (m_localPlayerScore + m_localOpponentScore + m_remotePlayerScore + m_remoteOpponentScore) / 4;
                m_localPlayerScore = m_localOpponentScore = m_remotePlayerScore = m_remoteOpponentScore = averageScore;
            }
        }
        else if (m_localResult == Result.DRAW && m_remoteResult == Result.DRAW)
        {
            AppManagerBase<AnalyticsManager>.instance.RegisterCheckpoint("LocalDraw");
            m_sceneController.player.SetGameResult(PlayerGameResult.TIE);
            m_sceneController.opponent.SetGameResult(PlayerGameResult.TIE);
        }
        else
        {
            Debug.LogWarning("GameResult mismatch: "+m_localResult+"/"+m_remoteResult);
            m_localResult = m_remoteResult = Result.DRAW;
            int averageScore = (m_localPlayerScore + m_localOpponentScore + m_remotePlayerScore + m_remoteOpponentScore) / 4;
            m_localPlayerScore = m_localOpponentScore = m_remotePlayerScore = m_remoteOpponentScore = averageScore;
        }

        // The state object is reused between matches, so the phase flags must be cleared here or
        // RunUpdate would skip straight to loading.
        m_fadeStarted  = false;
        m_delayEnded   = false;
        m_loadStarted  = false;
        m_timer        = 0.0f;
        m_resultIndex  = GameSwfAnims.NONE;

        if (m_stateStartEvent != null)
        {
            m_stateStartEvent(null);
        }
    }

    public override void RunUpdate(float deltaTime)
    {
        m_timer += deltaTime;

        // Waits for gameResultDelayTimer, counted from Startup. The clip is chosen only once,
        // because m_delayEnded is then set.
        if (!m_delayEnded && m_timer >= AppManagerBase<ConfigManager>.instance.gameConfig.m_gameResultDelayTimer)
        {
            // Only time endings start the GAMEOVER_TIMEOUT clip. Card endings leave m_resultIndex
            // at NONE.
            if (m_localResult == Result.WIN_TIME || m_localResult == Result.LOSE_TIME)
            {
                interfaces.swf.SetSwfObjectActive(GameSwfAnims.GAMEOVER_TIMEOUT, true);
                interfaces.swf.PlayMovieClip(GameSwfAnims.GAMEOVER_TIMEOUT, interfaces.audio.enableAudio);
                m_resultIndex = GameSwfAnims.GAMEOVER_TIMEOUT;
            }
            else if (m_localResult == Result.WIN_CARDS || m_localResult == Result.LOSE_CARDS)
            {

            }
            else
            {
                Debug.LogWarning("Ties are like kissing your sister!");
                // For a draw, the timeout clip is recorded without starting it, so the fade branch
                // still stops and hides it.
                m_resultIndex = GameSwfAnims.GAMEOVER_TIMEOUT;
            }

            m_delayEnded = true;
        }

        // The fade begins once IsMovieClipPlaying reports the recorded clip as stopped.
        if (!m_fadeStarted && m_delayEnded && !interfaces.swf.IsMovieClipPlaying(m_resultIndex))
        {
            if (m_resultIndex == GameSwfAnims.NONE || !interfaces.swf.IsMovieClipPlaying(m_resultIndex))
            {
                // m_timer is reset so it measures only the fade from here on.
                m_timer      = 0.0f;
                m_fadeStarted= true;

                m_sceneController.StartFade();

                interfaces.audio.Stop(AudioFeature.MUSIC);

                if (m_resultIndex != GameSwfAnims.NONE)
                {
                    interfaces.swf.StopMovieClip(m_resultIndex);
                    interfaces.swf.SetSwfObjectActive(m_resultIndex, false);
                }
            }
        }

        // Loading happens once, and only after the fade has run for m_fadeTime.
        if (m_delayEnded && m_fadeStarted && m_timer >= m_fadeTime && !m_loadStarted)
        {
            interfaces.connect.Disconnect(DisconnectType.NORMAL);
            AppMonoManagerBase<PanelManager>.instance.CleanUp();
            interfaces.load.LoadNextScene(3, new Parameters(), LoadSyncMode.SKIP_SYNC);
            m_loadStarted = true;
        }
    }

    private void ParsePlayer(Parameters parameters, out Result result, out int playerScore, out int opponentScore, string who)
    {
        // Missing keys fall back to DRAW and 0. The fallbacks are still used, and a warning is
        // logged.
        bool resultParse = parameters.GetEnum<Result>("result", out result, Result.DRAW);
        bool pscoreParse = parameters.GetInt(      "pscore", out playerScore,    0);
        bool oscoreParse = parameters.GetInt(      "oscore", out opponentScore,  0);

        if (!resultParse || !pscoreParse || !oscoreParse)
        {
            Debug.LogWarning("GameResult " + who + " parameter error");
        }
    }

    public override void Shutdown()
    {
    }

    public override void RunGui()
    {
    }

    public override void HideUI()
    {
    }
}
