/*
 * Runs the end-of-match results screen, counting up each side's points category by category and
 * then handing off to the coin tally or the bottom buttons. Initialize finds the labels, portraits
 * and war-category PNG animations under both panels, fills in names and avatars, and starts one
 * UpdateScore coroutine per Player.Who value. Each coroutine stores its final total and calls
 * OnScoreUpdateFinished, which advances m_pointsProgress; once both sides have reported, the
 * loser's panel breaker starts. The breaker's completion callback, OnFinishScoring, attaches the
 * coin tally panel when there is an account and a bet, or otherwise attaches the bottom button
 * panel directly.
 */
using BellesWar;
using Holoville.HOTween;
using System;
using System.Collections;
using System.Collections.Generic;
using Pelsatia;
using UnityEngine;

public class CalculateResultsPanelLogic : PanelLogicBase
{
	private const string CONNECTION_ERROR_TITLE = "Network Error";

	private const string CONNECTION_ERROR_MESSAGE = "Check your connection and try again";

	public Transform playerPanel;

	public Transform opponentPanel;

	public ResultScreenPanelBreaker playerPanelBreaker;

	public ResultScreenPanelBreaker opponentPanelBreaker;

	/// <summary>
	/// Counts finished UpdateScore coroutines: the first finisher moves it from NONE to ONE_PLAYER
	/// and the second moves it to BOTH_PLAYERS.
	/// </summary>
	private CalculateResultsPanelLogic.PointsProgress m_pointsProgress;

	private int m_playerScore;

	private UILabel m_playerName;

	private UITexture m_playerImage;

	private UILabel m_playerScoreCategory;

	private int m_opponentScore;

	private UILabel m_opponentName;

	private UITexture m_opponentImage;

	private UILabel m_opponentScoreCategory;

	private GameObject m_bottomButtonPanel;

	private GameObject m_coinTallyPanel;

	private CoroutineTracker m_routines;

	/// <summary>
	/// Rows are the integer value of Player.Who (row 0 holds the player's labels, row 1 the
	/// opponent's). Columns are points, total points and name. Column 1 is the total label
	/// rewritten in OnFinishScoring.
	/// </summary>
	private GameObject[,] m_labelObjects;

	/// <summary>
	/// Holds the UILabel of each cell of m_labelObjects. The Set/Get label helpers index it by
	/// casting Player.Who and ResultsSceneLabel to int, so those enum values must line up with this
	/// row and column order.
	/// </summary>
	private UILabel[,] m_uiLabels;

	private GameObject[] m_imageObjects;

	private UITexture[] m_uiTextures;

	/// <summary>
	/// Keyed by GetScoreCategoryName, so only "Single", "Double" and "Triple" have entries. Other
	/// categories reach the not-found log in SetPngSequence.
	/// </summary>
	private Dictionary<string, PngSequenceAnimation> m_playerPngSequences;

	private Dictionary<string, PngSequenceAnimation> m_opponentPngSequences;

	/// <summary>
	/// Allocated and filled in OnFinishScoring with one entry per Player.Who value, indexed by that
	/// value.
	/// </summary>
	private CalculateResultsPanelLogic.ScalingParams[] m_scalingParams;

	private AchievementItem m_latestAchievement;

	/// <summary>
	/// Sets the order in which UpdateScore tallies categories. TOTAL_POINTS falls to the default
	/// branch of CalculatePoints, which returns 0, so the count-up skips it.
	/// </summary>
	private List<GameResultIndex> m_gameResults = new List<GameResultIndex>
	{
		GameResultIndex.MATCH_POINTS,
		GameResultIndex.SINGLE_WAR_WINS,
		GameResultIndex.DOUBLE_WAR_WINS,
		GameResultIndex.TRIPLE_WAR_WINS,
		GameResultIndex.DEAD_MANS_HAND,
		GameResultIndex.TOTAL_POINTS
	};

	private string m_bellesWarUrl
	{
		get
		{
			return "https://play.google.com/store/apps/details?id=com.pelsatia.belleswar.paid";
		}
	}

	private string m_shortURL
	{
		get
		{
			return "bit.ly/1omsqSX";
		}
	}

	/// <summary>
	/// Order matters: the name labels must be found before InitLabels reuses them, and InitLabels
	/// must run before any SetLabelText call. The breaker callbacks must be wired before the
	/// scoring coroutines can finish.
	/// </summary>
	public override void Initialize()
	{
		this.SetScreenRotation(false);
		this.LoadAssetBundleTextures();
		WeaponItemManager.instance.ResetWeaponsUnlockedThisGame();
		// These lookups throw if a named child is missing from the panel hierarchy.
		this.m_playerName = this.playerPanel.Find("PlayerNameLabel").GetComponent<UILabel>();
		this.m_playerImage = this.playerPanel.Find("PlayerPortrait").GetComponent<UITexture>();
		this.m_playerScoreCategory = this.playerPanel.Find("PlayerScoreCategoryLabel").GetComponent<UILabel>();
		this.m_opponentName = this.opponentPanel.Find("OpponentNameLabel").GetComponent<UILabel>();
		this.m_opponentImage = this.opponentPanel.Find("OpponentPortrait").GetComponent<UITexture>();
		this.m_opponentScoreCategory = this.opponentPanel.Find("OpponentScoreCategoryLabel").GetComponent<UILabel>();
		Transform playerSequences = this.playerPanel.Find("PlayerPngSequences");
		this.m_playerPngSequences = new Dictionary<string, PngSequenceAnimation>();
		this.m_playerPngSequences.Add(this.GetScoreCategoryName(GameResultIndex.SINGLE_WAR_WINS), playerSequences.Find("PlayerWarSingle").GetComponent<PngSequenceAnimation>());
		this.m_playerPngSequences.Add(this.GetScoreCategoryName(GameResultIndex.DOUBLE_WAR_WINS), playerSequences.Find("PlayerWarDouble").GetComponent<PngSequenceAnimation>());
		this.m_playerPngSequences.Add(this.GetScoreCategoryName(GameResultIndex.TRIPLE_WAR_WINS), playerSequences.Find("PlayerWarTriple").GetComponent<PngSequenceAnimation>());
		Transform opponentSequences = this.opponentPanel.Find("OpponentPngSequences");
		this.m_opponentPngSequences = new Dictionary<string, PngSequenceAnimation>();
		this.m_opponentPngSequences.Add(this.GetScoreCategoryName(GameResultIndex.SINGLE_WAR_WINS), opponentSequences.Find("OpponentWarSingle").GetComponent<PngSequenceAnimation>());
		this.m_opponentPngSequences.Add(this.GetScoreCategoryName(GameResultIndex.DOUBLE_WAR_WINS), opponentSequences.Find("OpponentWarDouble").GetComponent<PngSequenceAnimation>());
		this.m_opponentPngSequences.Add(this.GetScoreCategoryName(GameResultIndex.TRIPLE_WAR_WINS), opponentSequences.Find("OpponentWarTriple").GetComponent<PngSequenceAnimation>());
		// A single tracker carries every score coroutine started below.
		this.m_routines = AppMonoManagerBase<CoroutineManager>.instance.CreateTracker(CoroutineManager.LogLevel.NONE);
		this.InitLabels();
		this.InitImages();
		// Blanks the per-category points labels so nothing shows until counting begins.
		this.SetLabelText(Player.Who.PLAYER, ResultsSceneLabel.POINTS_VALUE, string.Empty);
		this.SetLabelText(Player.Who.OPPONENT, ResultsSceneLabel.POINTS_VALUE, string.Empty);
		Player player = AppMonoManagerBase<GlobalManager>.instance.player;
		// Both breakers report to the same handler. ShootLoserPanel starts just one of them.
		this.playerPanelBreaker.BreakSequenceComplete = new Action(this.OnFinishScoring);
		this.opponentPanelBreaker.BreakSequenceComplete = new Action(this.OnFinishScoring);
		this.ShowPlayerProfile(string.Empty);
		this.ShowOpponentProfile(string.Empty);
		AppManagerBase<AnalyticsManager>.instance.GameplayHandsPlayed(player.handsPlayed);
		AppManagerBase<AnalyticsManager>.instance.GameplayWars(player.warsTotal);
		// Passes each Player.Who value as the coroutine parameter. UpdateScore casts it back to
		// decide whose score it counts.
		Player.Who[] players = (Player.Who[])Enum.GetValues(typeof(Player.Who));
		for (int i = 0; i < players.Length; i++)
		{
			Player.Who playerType = players[i];
			AppMonoManagerBase<CoroutineManager>.instance.AddCoroutineCallback(this.m_routines, playerType, 0, new CoroutineManager.Iterator(this.UpdateScore), null);
		}
	}

	private void ShareMatch()
	{
	}

	private void ShowPlayerProfile(string results)
	{
		Debug.Log("ResultsSceneController|Player Profile Loaded with message: " + results);
		// Falls back to "Player" when no unique account name has been set.
		this.m_playerName.text = (AccountManager.instance.CheckHydraUniqueNameSet() ? AccountManager.instance.GetHydraUniqueName(false) : "Player");
		this.m_playerName.MarkAsChanged();
		this.m_playerImage.mainTexture = AppManagerBase<AvatarManager>.instance.GetAvatarImageById(AccountManager.instance.avatarId);
		this.m_playerImage.MarkAsChanged();
	}

	private void ShowOpponentProfile(string results)
	{
		Debug.Log("ResultsSceneController|Opponent Profile Loaded with message: " + results);
		// Prefers the opponent's unique name and uses the plain name when that is null or empty.
		string opponentName = (!string.IsNullOrEmpty(this.coreInterface.opponent.uniqueName)) ? this.coreInterface.opponent.uniqueName : this.coreInterface.opponent.name;
		this.m_opponentName.text = opponentName;
		this.m_opponentName.MarkAsChanged();
		this.m_opponentImage.mainTexture = AppManagerBase<AvatarManager>.instance.GetAvatarImageById(this.coreInterface.opponent.avatarId);
		this.m_opponentImage.MarkAsChanged();
	}

	private void CreateRecentMatchInfo()
	{
		// Requires a GameObject named "SceneController" carrying a ResultsSceneController. The
		// data is saved only for multiplayer opponents.
		ResultsSceneController sceneController = GameObject.Find("SceneController").GetComponent<ResultsSceneController>();
		if (sceneController.interfaces.core.opponent.isMultiplayer)
		{
			// Saves the opponent's name, avatar id, the opponent's final tally and the player's
			// current score, all as strings.
			AppMonoManagerBase<GlobalManager>.instance.networkBase.SaveOpponentMatchData(this.coreInterface.opponent.uniqueName, this.coreInterface.opponent.avatarId, this.m_opponentScore.ToString(), AppMonoManagerBase<GlobalManager>.instance.player.score.ToString());
		}
	}

	/// <summary>
	/// Returns the display name shown in the category label and used as the PNG dictionary key. Any
	/// index not listed, such as TOTAL_POINTS, yields an empty string.
	/// </summary>
	private string GetScoreCategoryName(GameResultIndex gameResultIndex)
	{
		string result = string.Empty;
		switch (gameResultIndex)
		{
		case GameResultIndex.MATCH_POINTS:
			result = "Match Points";
			break;
		case GameResultIndex.SINGLE_WAR_WINS:
			result = "Single";
			break;
		case GameResultIndex.DOUBLE_WAR_WINS:
			result = "Double";
			break;
		case GameResultIndex.TRIPLE_WAR_WINS:
			result = "Triple";
			break;
		case GameResultIndex.DEAD_MANS_HAND:
			result = "Dead Man's Hand";
			break;
		}
		return result;
	}

	/// <summary>
	/// Runs once per UpdateScore coroutine. Only the second call can start the breaker, and the
	/// null check on the bottom panel keeps it from starting once that panel is attached. The
	/// profile and leaderboard updates run on both calls.
	/// </summary>
	private void OnScoreUpdateFinished()
	{
		switch (this.m_pointsProgress)
		{
		case CalculateResultsPanelLogic.PointsProgress.NONE:
			this.m_pointsProgress = CalculateResultsPanelLogic.PointsProgress.ONE_PLAYER;
			break;
		case CalculateResultsPanelLogic.PointsProgress.ONE_PLAYER:
			this.m_pointsProgress = CalculateResultsPanelLogic.PointsProgress.BOTH_PLAYERS;
			break;
		}
		if (this.m_pointsProgress == CalculateResultsPanelLogic.PointsProgress.BOTH_PLAYERS && this.m_bottomButtonPanel == null)
		{
			this.ShootLoserPanel();
		}
		ProfileManager.instance.LargerInt(ProfileEnum.HIGHEST_SCORE, this.m_playerScore);
		ProfileManager.instance.LargerInt(ProfileEnum.MARSHAL_RATING, AppMonoManagerBase<GlobalManager>.instance.player.GetMarshalRating());
		LeaderboardManager.Instance.UpdateLeaderboards();
	}

	/// <summary>
	/// Counts up one side's score. For each category with nonzero points, it shows the category
	/// name and animation, eases the points and total labels toward their targets, snaps the total,
	/// and pauses 0.8 s before the next category.
	/// </summary>
	private IEnumerator UpdateScore(CoroutineIterator iterator)
	{
		Player.Who playerType = (Player.Who)((int)iterator.parameter);
		float totalScore = 0f;
		string scoreCategoryName = string.Empty;
		int i = 0;
		while (i < this.m_gameResults.Count)
		{
			GameResultIndex currentResultIndex = this.m_gameResults[i];
			float targetCategoryScore = (float)this.CalculatePoints(playerType, currentResultIndex);
			// Zero-point categories are skipped entirely, with no label change, animation or
			// pause.
			if (targetCategoryScore != 0f)
			{
				// Stops the previous category's animation before switching.
				if (scoreCategoryName.Length != 0)
				{
					this.SetPngSequence(playerType, scoreCategoryName, false);
				}
				UILabel scoreCategoryLabel = null;
				if (playerType == Player.Who.PLAYER)
				{
					scoreCategoryLabel = this.m_playerScoreCategory;
				}
				else
				{
					scoreCategoryLabel = this.m_opponentScoreCategory;
				}
				scoreCategoryName = this.GetScoreCategoryName(currentResultIndex);
				if (scoreCategoryLabel != null)
				{
					// An empty category name keeps whatever the player's category label already
					// shows.
					scoreCategoryLabel.text = ((scoreCategoryName != string.Empty) ? scoreCategoryName : this.m_playerScoreCategory.text);
				}
				float elapsedTime = 0f;
				float targetTotalScore = 0f;
				float categoryScore = 0f;
				// Clamps the running total at zero. For example, a total of 30 followed by a -50
				// category targets 0, not -20.
				targetTotalScore = Mathf.Max(0f, totalScore + targetCategoryScore);
				this.SetPngSequence(playerType, scoreCategoryName, true);
				// Shifts negative category targets one further from zero after the total target is
				// fixed. A -5 category therefore ends with its points label showing -6, while the
				// total still uses -5.
				if (targetCategoryScore < 0f)
				{
					targetCategoryScore -= 1f;
				}
				// Lerps from the current values with t = elapsed / m_resultPtsCountUpTime, so
				// early frames cover a share of the remaining gap. Mathf.Lerp clamps t at 1, which
				// makes categoryScore equal its target exactly and ends the loop after about the
				// configured count-up time.
				do
				{
					elapsedTime += Time.deltaTime;
					float t = elapsedTime / AppManagerBase<ConfigManager>.instance.gameConfig.m_resultPtsCountUpTime;
					totalScore = Mathf.Lerp(totalScore, targetTotalScore, t);
					categoryScore = Mathf.Lerp(categoryScore, targetCategoryScore, t);
					this.SetLabelText(playerType, ResultsSceneLabel.POINTS_VALUE, ((int)categoryScore).ToString());
					this.SetLabelText(playerType, ResultsSceneLabel.TOTAL_POINTS_VALUE, ((int)totalScore).ToString());
					yield return null;
				}
				while (categoryScore != targetCategoryScore);
				// Snaps the float total to its exact target before the next category adds to it.
				totalScore = targetTotalScore;
				yield return new WaitForSeconds(0.8f);
			}
			i++;
		}
		if (playerType == Player.Who.PLAYER)
		{
			// Truncates the float total to the int kept for OnScoreUpdateFinished and
			// CreateRecentMatchInfo.
			this.m_playerScore = (int)totalScore;
		}
		else
		{
			this.m_opponentScore = (int)totalScore;
		}
		this.OnScoreUpdateFinished();
		yield break;
	}

	/// <summary>
	/// On a LOSS the player's panel breaks. Every other result breaks the opponent's panel.
	/// Uninitialize mirrors this choice when cleaning up.
	/// </summary>
	private void ShootLoserPanel()
	{
		Player player = AppMonoManagerBase<GlobalManager>.instance.player;
		if (player.gameResult == PlayerGameResult.LOSS)
		{
			this.playerPanelBreaker.StartSequence();
		}
		else
		{
			this.opponentPanelBreaker.StartSequence();
		}
	}

	private void OnFinishScoring()
	{
		// The coin tally runs only with an account and a positive bet. Otherwise the match info is
		// saved and the bottom buttons appear immediately.
		if (AccountManager.isAccountAvailable && AppMonoManagerBase<GlobalManager>.instance.player.GetBetAmount() > 0)
		{
			this.m_coinTallyPanel = base.Attach("ResultsScene/CoinTallyPanel", UIAnchor.Side.Center);
			// Runs when the tally's continue button is pressed. It saves the match info, swaps the
			// tally panel for the bottom buttons, and rewrites the player's total label from
			// player.score, which the tally panel has raised by its coin bonus.
			this.m_coinTallyPanel.GetComponent<CoinTallyPanelLogic>().RegisterCoinTallyDismissAction(delegate
			{
				this.CreateRecentMatchInfo();
				base.Detach(ref this.m_coinTallyPanel, "ResultsScene/CoinTallyPanel", UIAnchor.Side.Center);
				this.m_bottomButtonPanel = base.Attach("ResultsScene/BottomButtonPanel", UIAnchor.Side.Bottom);
				this.m_labelObjects[0, 1].GetComponent<UILabel>().text = AppMonoManagerBase<GlobalManager>.instance.player.score.ToString();
			});
		}
		else
		{
			this.CreateRecentMatchInfo();
			this.m_bottomButtonPanel = base.Attach("ResultsScene/BottomButtonPanel", UIAnchor.Side.Bottom);
		}
		if (this.coreInterface.opponent.isMultiplayer)
		{
			// Makes the multiplayer profile panel open on its last-match view.
			MPProfileDataPanelLogic.m_activePanel = MPProfileDataPanelLogic.ActivePanel.LAST_MATCH;
		}
		// Records each side's total points label and its starting local scale, indexed by the
		// Player.Who integer value.
		int length = Enum.GetValues(typeof(Player.Who)).GetLength(0);
		this.m_scalingParams = new CalculateResultsPanelLogic.ScalingParams[length];
		Player.Who[] players = (Player.Who[])Enum.GetValues(typeof(Player.Who));
		for (int i = 0; i < players.Length; i++)
		{
			Player.Who player = players[i];
			int index = (int)player;
			this.m_scalingParams[index].m_totalPtsTxtObject = this.GetLabelObject(player, ResultsSceneLabel.TOTAL_POINTS_VALUE);
			this.m_scalingParams[index].m_totalPtsTxtInitialScale = this.m_scalingParams[index].m_totalPtsTxtObject.transform.localScale;
		}
		int marshalRating = AppMonoManagerBase<GlobalManager>.instance.player.GetMarshalRating();
		// Parses the rating string with the invariant culture so the decimal separator does not
		// depend on the device locale. A rating of 1 or more pushes the kill screen panel.
		float ratingValue = float.Parse((ProfileManager.instance as ProfileManager).ConvertRatingToDecimalString(marshalRating, true), System.Globalization.CultureInfo.InvariantCulture);
		if (ratingValue >= 1f)
		{
			AppMonoManagerBase<PanelManager>.instance.Push("ResultsScene/KillScreenPanel", UIAnchor.Side.Center, true);
		}
	}

	/// <summary>
	/// Builds the 2 x 3 label grid from the panel children found in Initialize. It then shows the
	/// player's rating and bounces its parent's scale to one over 0.75 s.
	/// </summary>
	private void InitLabels()
	{
		int labelCount = 3;
		int length = Enum.GetValues(typeof(Player.Who)).GetLength(0);
		this.m_labelObjects = new GameObject[length, labelCount];
		this.m_labelObjects[0, 0] = this.playerPanel.Find("PlayerPointsLabel").gameObject;
		this.m_labelObjects[0, 1] = this.playerPanel.Find("PlayerTotalPointsLabel").gameObject;
		this.m_labelObjects[0, 2] = this.m_playerName.gameObject;
		this.m_labelObjects[1, 0] = this.opponentPanel.Find("OpponentPointsLabel").gameObject;
		this.m_labelObjects[1, 1] = this.opponentPanel.Find("OpponentTotalPointsLabel").gameObject;
		this.m_labelObjects[1, 2] = this.m_opponentName.gameObject;
		this.m_uiLabels = new UILabel[length, labelCount];
		for (int i = 0; i < length; i++)
		{
			for (int j = 0; j < labelCount; j++)
			{
				this.m_uiLabels[i, j] = this.m_labelObjects[i, j].GetComponent<UILabel>();
			}
		}
		// Reassigns the name column with the cached name labels, the same components the loop
		// above fetched from their GameObjects.
		this.m_uiLabels[0, 2] = this.m_playerName;
		this.m_uiLabels[1, 2] = this.m_opponentName;
		UILabel ratingLabel = this.playerPanel.Find("PlayerMarshalRating").Find("Label").GetComponent<UILabel>();
		int marshalRating = AppMonoManagerBase<GlobalManager>.instance.player.GetMarshalRating();
		ratingLabel.text = (ProfileManager.instance as ProfileManager).ConvertRatingToDecimalString(marshalRating, false);
		HOTween.To(ratingLabel.transform.parent, 0.75f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBounce));
	}

	private void InitImages()
	{
		// Index 0 is the player's portrait and index 1 the opponent's.
		int imageCount = 2;
		this.m_imageObjects = new GameObject[imageCount];
		this.m_uiTextures = new UITexture[imageCount];
		this.m_imageObjects[0] = this.m_playerImage.gameObject;
		this.m_uiTextures[0] = this.m_playerImage;
		this.m_imageObjects[1] = this.m_opponentImage.gameObject;
		this.m_uiTextures[1] = this.m_opponentImage;
	}

	/// <summary>
	/// Starts or stops the animation for a category on one side. An unknown key only logs an error,
	/// and a Player.Who other than PLAYER or OPPONENT is ignored.
	/// </summary>
	private void SetPngSequence(Player.Who playerType, string scoreCategoryName, bool enabled)
	{
		if (playerType == Player.Who.PLAYER)
		{
			if (this.m_playerPngSequences.ContainsKey(scoreCategoryName))
			{
				this.m_playerPngSequences[scoreCategoryName].HandleAnimation(enabled);
				return;
			}
			KGFDebug.LogError(string.Format("[CalculatePlayerResultsPanelLogic :: SetPngSequence] {0} Key Not Found in m_playerPngSequences", scoreCategoryName));
			return;
		}
		else
		{
			if (playerType != Player.Who.OPPONENT)
			{
				return;
			}
			if (this.m_opponentPngSequences.ContainsKey(scoreCategoryName))
			{
				this.m_opponentPngSequences[scoreCategoryName].HandleAnimation(enabled);
				return;
			}
			KGFDebug.LogError(string.Format("[CalculatePlayerResultsPanelLogic :: SetPngSequence] {0} Key Not Found in m_opponentPngSequences", scoreCategoryName));
			return;
		}
	}

	/// <summary>
	/// These helpers need InitLabels to have run. An enum value outside the 2 x 3 grid throws
	/// IndexOutOfRangeException.
	/// </summary>
	private void SetLabelTransparency(Player.Who playerType, ResultsSceneLabel labelIndex, float alphaValue)
	{
		this.m_uiLabels[(int)playerType, (int)labelIndex].alpha = alphaValue;
	}

	private void SetLabelText(Player.Who playerType, ResultsSceneLabel labelIndex, string textValue)
	{
		this.m_uiLabels[(int)playerType, (int)labelIndex].text = textValue;
	}

	private void SetLabelColor(Player.Who playerType, ResultsSceneLabel labelIndex, Color labelColor)
	{
		this.m_uiLabels[(int)playerType, (int)labelIndex].color = labelColor;
	}

	public GameObject GetLabelObject(Player.Who playerType, ResultsSceneLabel labelIndex)
	{
		return this.m_uiLabels[(int)playerType, (int)labelIndex].gameObject;
	}

	/// <summary>
	/// Turns a category's raw count from the side's Player into points. Match points and Dead Man's
	/// Hand pass through unchanged, and war wins are multiplied by m_warWonBonus times 1, 2 or 3.
	/// For example, with a bonus of 10 and 2 double-war wins, the result is 2 * 20 = 40.
	/// Weapon-usage categories and unlisted ones give 0.
	/// </summary>
	private int CalculatePoints(Player.Who playerType, GameResultIndex index)
	{
		GameConfig gameConfig = AppManagerBase<ConfigManager>.instance.gameConfig;
		Player player = (playerType != Player.Who.PLAYER) ? AppMonoManagerBase<GlobalManager>.instance.opponent.player : AppMonoManagerBase<GlobalManager>.instance.player;
		int gameResult = player.GetGameResult(index);
		int result = 0;
		// A missing GameConfig logs an error and scores the category as 0, which makes UpdateScore
		// skip it.
		if (gameConfig == null)
		{
			Debug.LogError("Cannot find GameConfig");
			return result;
		}
		switch (index)
		{
		case GameResultIndex.MATCH_POINTS:
		case GameResultIndex.DEAD_MANS_HAND:
			result = gameResult;
			break;
		case GameResultIndex.SECONDARY_USED:
		case GameResultIndex.PRIMARY_USED:
		case GameResultIndex.SECONDARY_BEAT_PRIMARY:
		case GameResultIndex.PRIMARY_BEAT_PRIMARY:
		case GameResultIndex.SECONDARY_BEAT_SECONDARY:
		case GameResultIndex.PRIMARY_BEAT_SECONDARY:
			break;
		case GameResultIndex.SINGLE_WAR_WINS:
			result = gameResult * gameConfig.m_warWonBonus;
			break;
		case GameResultIndex.DOUBLE_WAR_WINS:
			result = gameResult * (gameConfig.m_warWonBonus * 2);
			break;
		case GameResultIndex.TRIPLE_WAR_WINS:
			result = gameResult * (gameConfig.m_warWonBonus * 3);
			break;
		default:
			Debug.LogWarning("Calculate Points - Unhandled case!");
			break;
		}
		return result;
	}

	/// <summary>
	/// Detaches the bottom button panel and cleans up the same breaker that ShootLoserPanel chose
	/// from the game result.
	/// </summary>
	public override void Uninitialize()
	{
		Player player = AppMonoManagerBase<GlobalManager>.instance.player;
		base.Detach(ref this.m_bottomButtonPanel, "ResultsScene/BottomButtonPanel", UIAnchor.Side.Bottom);
		if (player.gameResult == PlayerGameResult.LOSS)
		{
			this.playerPanelBreaker.Cleanup();
		}
		else
		{
			this.opponentPanelBreaker.Cleanup();
		}
	}

	/// <summary>
	/// False turns off autorotation in all four directions but leaves Screen.orientation as it is.
	/// True also switches the orientation to AutoRotation.
	/// </summary>
	private void SetScreenRotation(bool canAutoRotate)
	{
		Screen.autorotateToPortrait = canAutoRotate;
		Screen.autorotateToLandscapeRight = canAutoRotate;
		Screen.autorotateToLandscapeLeft = canAutoRotate;
		Screen.autorotateToPortraitUpsideDown = canAutoRotate;
		if (canAutoRotate)
		{
			Screen.orientation = ScreenOrientation.AutoRotation;
		}
	}

	public enum PointsProgress
	{
		NONE,
		ONE_PLAYER,
		BOTH_PLAYERS
	}

	/// <summary>
	/// OnFinishScoring sets only the text object and its initial scale.
	/// </summary>
	private struct ScalingParams
	{
		public GameObject m_totalPtsSwfObject;

		public GameObject m_totalPtsTxtObject;

		public Vector3 m_totalPtsSwfInitialScale;

		public Vector3 m_totalPtsTxtInitialScale;
	}
}
