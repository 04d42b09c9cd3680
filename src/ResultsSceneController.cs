/*
 * Runs the results screen. At start it reads the finished match from GlobalManager and files the
 * outcome through ReportWin, ReportLoss or ReportTie. It then rebuilds game totals from the
 * updated counters, plays music and a voice line, and saves the profile once. Each frame it keeps
 * music going until a fade begins, then asks for the next scene a single time once that fade
 * completes. Startup and Shutdown pair the subscription to unhandled connect events, and both are
 * driven by SceneControllerBase's Start and OnDestroy.
 */
using UnityEngine;
using Pelsatia;
using BellesWar;

public class ResultsSceneController : SceneControllerBase<ResultsSceneState> 
{
    /// <summary>
    /// Guards StartLevelLoad so the load is requested once, even though RunUpdate sees a finished
    /// fade on every later frame.
    /// </summary>
    private bool m_loadStarted;

    /// <summary>
    /// Assigned in Startup before the result switch; ReportWin reads this field, so Startup must
    /// set it before any report method runs.
    /// </summary>
    private GameOpponent m_opponent;

    public ResultsSceneController()
    {
    }

    public override void Startup()
    {
        // Added here and removed in Shutdown, so OnConnectAction only receives events while this
        // scene controller exists.
        NetworkBase.s_connectEventUnhandled += OnConnectAction;
        NetworkHydra.RegisterHandledRematchInvite();

        PanelManager.instance.Push("ResultsScene/ResultsSceneBGPanel", UIAnchor.Side.Center, false);

        AudioClipGroupName musicEnum;
        AudioClipGroupName voEnum;
        Player player = GlobalManager.instance.player;
        m_opponent = GlobalManager.instance.opponent;
        // Any result other than WIN or LOSS counts as a tie, which uses the winner music with the
        // tie voice line. Each report runs before the totals below, so those sums already include
        // this match.
        switch (player.gameResult)
        {
            case PlayerGameResult.WIN:
                musicEnum = AudioClipGroupName.MUSIC_WINNER;
                voEnum = AudioClipGroupName.VO_RESULT_WIN;
                ReportWin();
                break;
            case PlayerGameResult.LOSS:
                musicEnum = AudioClipGroupName.MUSIC_LOSER;
                voEnum = AudioClipGroupName.VO_RESULT_LOSS;
                ReportLoss();
                break;
            default:
                musicEnum = AudioClipGroupName.MUSIC_WINNER;
                voEnum = AudioClipGroupName.VO_RESULT_TIE;
                ReportTie();
                break;
        }

		// GAMES is rebuilt from the three counters rather than incremented, e.g. 5 wins, 1 tie and
		// 3 losses store 9.
		int wins = ProfileManager.instance.GetInt(ProfileEnum.WINS);
		int ties = ProfileManager.instance.GetInt(ProfileEnum.TIES);
		int losses = ProfileManager.instance.GetInt(ProfileEnum.LOSSES);
		int games = wins+ties+losses;
		ProfileManager.instance.SetInt(ProfileEnum.GAMES, games);

	    if(m_opponent.isMultiplayer)
		{
			int onlineWins = ProfileManager.instance.GetInt(ProfileEnum.ONLINE_WINS);
			int onlineTies = ProfileManager.instance.GetInt(ProfileEnum.ONLINE_TIES);
			int onlineLosses = ProfileManager.instance.GetInt(ProfileEnum.ONLINE_LOSSES);
			int onlineGames = onlineWins+onlineTies+onlineLosses;
			ProfileManager.instance.SetInt(ProfileEnum.ONLINE_GAMES, onlineGames);

			// Bot totals are rebuilt only for online matches, the same case in which the report
			// methods increment the bot counters.
			if(m_opponent.isAi)
			{
				int onlineBotWins = ProfileManager.instance.GetInt(ProfileEnum.ONLINE_BOT_WINS);
				int onlineBotTies = ProfileManager.instance.GetInt(ProfileEnum.ONLINE_BOT_TIES);
				int onlineBotLosses = ProfileManager.instance.GetInt(ProfileEnum.ONLINE_BOT_LOSSES);
				int onlineBotGames = onlineBotWins+onlineBotTies+onlineBotLosses;
				ProfileManager.instance.SetInt(ProfileEnum.ONLINE_BOT_GAMES, onlineBotGames);
			}
		}

		// The report methods ran before AddPlay, so the play count they sent to analytics excludes
		// this match. A single-player match resets the multiplayer run count, while an online one
		// extends it.
		interfaces.core.AddPlay();
        AnalyticsManager.instance.ConsecutiveGames(interfaces.core.GetPlays());
        if (!m_opponent.isMultiplayer) {
            interfaces.core.ResetMultiplays();
        } else {
            interfaces.core.AddMultiplay();
            AnalyticsManager.instance.ConsecutiveGamesMultiplayer(interfaces.core.GetMultiplays());
        }
        m_loadStarted = false;
        interfaces.audio.Play(musicEnum);
        interfaces.audio.Play(voEnum);

        PanelManager.instance.Push("ResultsScene/CalculateResultsPanel", UIAnchor.Side.Center, false);

        // Only when the loadout's secondary profile slot is USED_KNIFE is this match's secondary
        // use count passed to LargerInt for MATCH_KNIVES.
        if (GlobalManager.instance.playerLoadOut.secondaryUsedProfileId == ProfileEnum.USED_KNIFE)
        {
            ProfileManager.instance.LargerInt(ProfileEnum.MATCH_KNIVES, player.secondaryUsed);
        }

        // NO_WAR counts matches where the two players' warsTotal values sum to zero.
        if(player.warsTotal + m_opponent.player.warsTotal == 0)
        {
            var noWarCount = ProfileManager.instance.IncrementInt(ProfileEnum.NO_WAR);
            Debug.Log("Add No War: " + noWarCount);
        }

        ProfileManager.instance.SetBool(ProfileEnum.FIRST_RUN, false);

        // One save after every counter above has changed, so the profile is written once per
        // results screen.
        ProfileManager.instance.Save();
	}

    /// <summary>
    /// Increments overall wins and, depending on the opponent, online, bot or per-AI counters, then
    /// reports to analytics and clears CONSECUTIVE_LOSSES. Relies on m_opponent already being set
    /// by Startup.
    /// </summary>
    public void ReportWin()
    {
        Player player = GlobalManager.instance.player;
        int winCount = ProfileManager.instance.IncrementInt(ProfileEnum.WINS);
        AchievementManager.instance.AddWinTime();
        if (m_opponent.isMultiplayer)
        {
            int onlineNum = ProfileManager.instance.IncrementInt(ProfileEnum.ONLINE_WINS);
            if (m_opponent.isAi)
            {
                int botOnlineNum = ProfileManager.instance.IncrementInt(ProfileEnum.ONLINE_BOT_WINS);
                UnityEngine.Debug.Log("Add Win Bot: " + botOnlineNum);
            }
            UnityEngine.Debug.Log("Add Win Online: " + onlineNum);
            PosseManager.instance.ReportWin(interfaces.core.opponent.isAi);
        }
        else
        {
            // Offline wins first bump the counter named by the AI's own m_winProfileVar, so a
            // first win against one of the four characters below already counts.
            ProfileManager.instance.IncrementInt(m_opponent.ai.m_winProfileVar);
            // charactersBeaten is how many of the four characters have been beaten at least once, 0
            // to 4; with wins recorded against two of them it is 2, and that value goes to LargerInt
            // for BEAT_CHARACTERS.
            int charactersBeaten = 0;
            if (ProfileManager.instance.GetInt(ProfileEnum.WINS_YORK) > 0)
            {
                charactersBeaten++;
            }
            if (ProfileManager.instance.GetInt(ProfileEnum.WINS_MARSHAL) > 0)
            {
                charactersBeaten++;
            }
            if (ProfileManager.instance.GetInt(ProfileEnum.WINS_EVA) > 0)
            {
                charactersBeaten++;
            }
            if (ProfileManager.instance.GetInt(ProfileEnum.WINS_SALLY) > 0)
            {
                charactersBeaten++;
            }
            ProfileManager.instance.LargerInt(ProfileEnum.BEAT_CHARACTERS, charactersBeaten);
            Debug.Log("Add Win Offline: " + winCount);
        }
        AnalyticsManager.instance.ReportWin(m_opponent.isMultiplayer, m_opponent.isAi, interfaces.core.GetPlays(), (WeaponPowerup)ProfileManager.instance.GetInt(ProfileEnum.POWER_UP_ITEM), player.primaryWeapon, player.primaryUsed, player.secondaryWeapon, player.secondaryUsed);
        // A win ends the losing streak; ReportLoss increments this counter and ReportTie leaves it
        // unchanged.
        ProfileManager.instance.SetInt(ProfileEnum.CONSECUTIVE_LOSSES, 0);
    }

    /// <summary>
    /// Reads the opponent from GlobalManager directly instead of m_opponent; online losses also go
    /// to LeaderboardManager.
    /// </summary>
    public void ReportLoss()
    {
        Player player = GlobalManager.instance.player;
        GameOpponent opponent = GlobalManager.instance.opponent;
        int lossCount = ProfileManager.instance.IncrementInt(ProfileEnum.LOSSES);
        if (opponent.isMultiplayer)
        {
            int onlineNum = ProfileManager.instance.IncrementInt(ProfileEnum.ONLINE_LOSSES);
            if (opponent.isAi)
            {
                int botOnlineNum = ProfileManager.instance.IncrementInt(ProfileEnum.ONLINE_BOT_LOSSES);
                UnityEngine.Debug.Log("Add Loss Bot: " + botOnlineNum);
            }
            UnityEngine.Debug.Log("Add Loss Online: " + onlineNum);
            PosseManager.instance.ReportLoss(interfaces.core.opponent.isAi);
			LeaderboardManager.Instance.ReportLoss();
        }
        else
        {
            UnityEngine.Debug.Log("Add Loss Offline: " + lossCount);
        }
        AnalyticsManager.instance.ReportLoss(opponent.isMultiplayer, opponent.isAi, interfaces.core.GetPlays(), (WeaponPowerup)ProfileManager.instance.GetInt(ProfileEnum.POWER_UP_ITEM), player.primaryWeapon, player.primaryUsed, player.secondaryWeapon, player.secondaryUsed);
        ProfileManager.instance.IncrementInt(ProfileEnum.CONSECUTIVE_LOSSES);
    }

    public void ReportTie()
    {
        Player player = GlobalManager.instance.player;
        GameOpponent opponent = GlobalManager.instance.opponent;
        int tieCount = ProfileManager.instance.IncrementInt(ProfileEnum.TIES);
        if (opponent.isMultiplayer)
        {
            int onlineNum = ProfileManager.instance.IncrementInt(ProfileEnum.ONLINE_TIES);
            if (opponent.isAi)
            {
                int botOnlineNum = ProfileManager.instance.IncrementInt(ProfileEnum.ONLINE_BOT_TIES);
                UnityEngine.Debug.Log("Add Tie Bot: " + botOnlineNum);
            }
            UnityEngine.Debug.Log("Add Tie Online: " + onlineNum);
            PosseManager.instance.ReportTie(interfaces.core.opponent.isAi);
			LeaderboardManager.Instance.ReportTie();
        }
        else
        {
            UnityEngine.Debug.Log("Add Tie Offline: " + tieCount);
        }
        AnalyticsManager.instance.ReportTie(opponent.isMultiplayer, opponent.isAi, interfaces.core.GetPlays(), (WeaponPowerup)ProfileManager.instance.GetInt(ProfileEnum.POWER_UP_ITEM), player.primaryWeapon, player.primaryUsed, player.secondaryWeapon, player.secondaryUsed);
    }

	public override void Shutdown()
	{
        interfaces.swf.Shutdown();
        NetworkBase.s_connectEventUnhandled -= OnConnectAction;
	}

	public override void RunGui()
	{
	}

    /// <summary>
    /// While no fade has begun, MUSIC_GAME starts whenever the music channel falls silent, so it
    /// follows the result track. The load starts on the first frame where the fade has both started
    /// and finished.
    /// </summary>
    public override void RunUpdate(float deltaTime)
    {
        if (!interfaces.audio.IsPlaying(AudioFeature.MUSIC) && !m_fadeStarted)
        {
            interfaces.audio.Play(AudioClipGroupName.MUSIC_GAME, 0.0f);
        }

        if ((m_fadeStarted && IsFadeFinished()) && !m_loadStarted)
        {
            StartLevelLoad();
        }
    }

    /// <summary>
    /// Sets the guard first, then shuts down state and panels before asking the load manager for
    /// scene 1 with empty parameters and SKIP_SYNC.
    /// </summary>
    private void StartLevelLoad()
    {
        m_loadStarted = true;
        scene.state.ShutdownState();
        PanelManager.instance.CleanUp();
        interfaces.load.LoadNextScene(1, new Parameters(), LoadSyncMode.SKIP_SYNC);
    }

    /// <summary>
    /// Receives connect events no other handler took; unauthorized and peer-disconnect events are
    /// only logged as errors, and every event returns false.
    /// </summary>
    public bool OnConnectAction(ConnectEvent action, Parameters parameters)
    {
        switch (action)
        {
        case ConnectEvent.UNAUTHORIZED:
            Debug.LogError("Should not get connection UNAUTHORIZED in ResultScene");
                break;
        case ConnectEvent.PEER_DISCONNECT:
            Debug.LogError("Should not get disconnect in ResultScene");
            break;
        }
        return false;
    }

    public void StopMusic()
    {
        interfaces.audio.Stop(AudioFeature.MUSIC);
    }
}
