using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween.Path;
using UnityEngine;

using BellesWar;
using Pelsatia;

public class GameSceneController : SceneControllerBase<GameSceneState> {
	// Game scene singleton
	private static GameSceneController s_gameSceneInstance = null;

	// Anchors
	public GameObject m_bottomCenterAnchor;
	public GameObject m_bottomLeftAnchor;
	public GameObject m_topCenterAnchor;
	public GameObject m_topLeftAnchor;
	public GameObject m_topRightAnchor;

	//Off-Screen Anchors
	public GameObject m_offScreenBottomCenterAnchor;
	public GameObject m_offScreenBottomLeftAnchor;
	public GameObject m_offScreenTopCenterAnchor;
	public GameObject m_offScreenTopLeftAnchor;
	public GameObject m_offScreenTopRightAnchor;

	// Camera references
	public Camera m_uiCamera;

	// Action point values
	private const float ACTION_X = -1.15f;
	private const float ACTION_Y = 3.2f;

	// Timeout for the games played request on disconnect
	private const int WORLD_GAMES_TRY_TIMEOUT = 3000;

	// Weapon point values
	public const float WEAPON_X = 8.0f;
	public const float WEAPON_Y = 7.0f;

	// Draw point values
	public const int GUN_SCORE = 5;
	public const int KNIFE_SCORE = 5;

	// War point values
	private int m_warCount;

	// Points values
	public const int MAX_DRAW_SCORE = 10;
	public const int WAR_SCORE = 20;

	//Game state checking variables
	private bool m_gameStarted;
	private bool m_choseQuit;
	private DateTime? m_startTime;
	private DateTime? m_gamePauseTime;
	private DateTime? m_unityPauseTime;
	private bool m_titleSceneLoaded;

	public Action BroadcastPauseGame;
	public Action BroadcastResumeGame;

	// CardPath Parents
	public GameObject m_cardPaths;

	//Helper Scripts
	private CardDeck m_deckScript;
	private PointsManager m_pointsManager;

	// Player Instances
	private Card m_localCard;
	private Card m_remoteCard;

	//Others
	private Color[] m_playerColors;

	private bool reportedQuit = false;

	///////////////////////
	// Scene State Logic //
	///////////////////////

	// Scene States
	public ActionInputState actionInputState { get; private set; }
	public ActionWaitState actionWaitState { get; private set; }
	public DrawInputState drawInputState { get; private set; }
	public DrawWaitState drawWaitState { get; private set; }
	public GameResultState gameResultState { get; private set; }
	public HandWaitState handWaitState { get; private set; }
	public ReadyState readyState { get; private set; }
	public WarDrawState warDrawState { get; private set; }
	public WarResultState warResultState { get; private set; }
	public WarShuffleState warShuffleState { get; private set; }
	public WarStartState warStartState { get; private set; }
	public VersusState versusState { get; private set; }
	public DeadManIntroState deadManIntroState { get; private set; }
	public DeadManCheckState deadManCheckState { get; private set; }
	public BetState betState { get; private set; }

	////////////////
	// Properties //
	////////////////

	public static GameSceneController gameSceneInstance { get { return s_gameSceneInstance; } }
	public PointsManager pointsManager { get { return m_pointsManager; } }
	public GameTable gameTable { get { return m_gameTable; } }

	[SerializeField] private GameTable m_gameTable;

	public bool isGameOver {
		get {
			if ( DeadManController.instance.deadManStatus == DeadManStatus.DEACTIVATED ) {
				return AppMonoManagerBase<GlobalManager>.instance.player.isOutOfHands;
			} else {
				return DeadManController.instance.deadManStatus == DeadManStatus.COMPLETED;
			}
		} 
	}

	public bool isTimeUp() {
		return DeadManController.instance.deadManStatus != DeadManStatus.IN_PROGRESS && !IsInWar () && isTimeUp (elapsedTime);
	}

	//////////////
	// Defaults //
	//////////////

	public bool isTimeUp(float gameTime) {
		return gameTime >= AppManagerBase<ConfigManager>.instance.gameConfig.m_maxTime;
	}

	public override void Startup() {
		// Register for disconnect
		NetworkBase.s_connectEventUnhandled += OnConnectAction;

		// Preload swfs
		interfaces.swf.Init();

		// Init Player Colors
		InitColors();

		// Init War
		m_warCount = 0;

		// Init various management variables
		m_gameStarted = false;
		m_choseQuit = false;
		m_titleSceneLoaded = false;

		// Setup our deck of cards
		m_deckScript = new CardDeck();

		// Track consecutive plays
		interfaces.core.CheckConsecutivePlayPause();
		if (interfaces.core.GetPlays() < 1) {
			AppManagerBase<AnalyticsManager>.instance.AppFlowGameStart();
		}

		// Init all our game states
		actionInputState = new ActionInputState (this, GameSceneState.ACTION_INPUT);
		actionWaitState = new ActionWaitState (this, GameSceneState.ACTION_WAIT);
		drawInputState = new DrawInputState (this, GameSceneState.DRAW_INPUT);
		drawWaitState = new DrawWaitState (this, GameSceneState.DRAW_WAIT);
		gameResultState = new GameResultState (this, GameSceneState.GAME_RESULT);
		handWaitState = new HandWaitState (this, GameSceneState.HAND_WAIT);
		readyState = new ReadyState (this, GameSceneState.READY);
		warDrawState = new WarDrawState (this, GameSceneState.WAR_DRAW);
		warResultState = new WarResultState (this, GameSceneState.WAR_RESULT);
		warShuffleState = new WarShuffleState (this, GameSceneState.WAR_SHUFFLE);
		warStartState = new WarStartState (this, GameSceneState.WAR_START);
		versusState = new VersusState (this, GameSceneState.VERSUS);
		deadManIntroState = new DeadManIntroState( this, GameSceneState.DEAD_MAN_INTRO );
		deadManCheckState = new DeadManCheckState( this, GameSceneState.DEAD_MAN_CHECK );
		betState = new BetState(this, GameSceneState.BET);

		// Setup our points
		m_pointsManager = new PointsManager(this);

		// Init Dead Man
		DeadManController.instance.Initialize( this );

		// Save the avatarId for rematch invite handling
		if (interfaces.core.opponent.isMultiplayer) {
			m_globalManager.networkBase.SaveOpponentRematchData( interfaces.core.opponent.avatarId );
		}

		// Show the HUD
		AppMonoManagerBase<PanelManager>.instance.Push ("BellsWarScene/MainGamePanel", UIAnchor.Side.Center, false);

		//Fill in the static member
		s_gameSceneInstance = this;
	}

	public override void Shutdown() {
		//Nullify the static member
		s_gameSceneInstance = null;

		// Shutdown swfs
		interfaces.swf.Shutdown();

		// Unregister for disconnect
		NetworkBase.s_connectEventUnhandled -= OnConnectAction;
	}

	public int GetWarCount() {
		return m_warCount;
	}

	public bool IsInWar() {
		return m_warCount > 0;
	}

	public void SetWarCount(int aValue) {
		m_warCount = aValue;
	}

	///////////
	// Paths //
	///////////

	public HOPath GetPath(string pathName) {
		return m_cardPaths.transform.FindChild(pathName).GetComponent<HOPath>();
	}

	///////////////////////////
	// Transparency Settings //
	///////////////////////////

	public void SetTransparency(UILabel label, float a) {
		var newColor = SetTransparency(label.color, a);
		label.color = newColor;
	}

	public void SetTransparency(UIButton button, float a) {
		var newColor = SetTransparency(button.defaultColor, a);
		button.defaultColor = newColor;
		button.UpdateColor(true, true);
	}

	public void SetTransparency(UITexture texture, float a) {
		var newColor = SetTransparency(texture.color, a);
		texture.color = newColor;
	}

	public void SetTransparency(UISprite sprite, float a) {
		var newColor = SetTransparency(sprite.color, a);
		sprite.color = newColor;
	}

	private Color SetTransparency(Color color, float a) {
		color.a = a;

		return color;
	}

	////////////////
	// Game Timer //
	////////////////
	public float elapsedTime {
		get {
			if (m_startTime != null) {
				if ( interfaces.core.opponent.isMultiplayer && interfaces.connect.wasDisconnected ) {
					return (float)m_elapsedTime.TotalMilliseconds / 1000.0f;
				}

				if (m_gamePauseTime != null) {
					m_elapsedTime = (DateTime)m_gamePauseTime - (DateTime)m_startTime;
				} else if (m_unityPauseTime != null) {
					m_elapsedTime = (DateTime)m_unityPauseTime - (DateTime)m_startTime;
				} else {
					m_elapsedTime = DateTime.UtcNow - (DateTime)m_startTime;
				}

				return (float)m_elapsedTime.TotalMilliseconds / 1000.0f;
			}
			// Game not started yet show 0 seconds until it starts, this should never show because gamelogic is initially paused
			else {
				return 0;
			}
		}
	}
	private TimeSpan m_elapsedTime;

	/////////////////
	// Player Card //
	/////////////////

	public Card localCard {
		get { return m_localCard; }
		set { m_localCard = value; }
	}

	public Card remoteCard {
		get { return m_remoteCard; }
		set { m_remoteCard = value; }
	}

	////////////////////
	// Player Setting //
	////////////////////

	// AppManager Getters
	public Player player {
		get {
			return AppMonoManagerBase<GlobalManager>.instance.player;
		}
	}

	public Player opponent {
		get {
			return AppMonoManagerBase<GlobalManager>.instance.opponent.player;
		}
	}

	/////////////////////////
	// Player Set Function //
	/////////////////////////

	public void CreatePlayers(int seed, WeaponLoadOut localLoadOut, WeaponLoadOut remoteLoadOut) {
		AppMonoManagerBase<GlobalManager>.instance.CreatePlayers(seed, this.m_deckScript, localLoadOut, remoteLoadOut);

		if (interfaces.connect.connection == Connection.SERVER) {
			m_deckScript.DealCards(seed, player, opponent);
		} else {
			m_deckScript.DealCards(seed, opponent, player);
		}
	}

	//////////
	// Loop //
	//////////

	//Sample GUI
	public override void RunGui() {
	}

	//Sample Update Logic
	public override void RunUpdate(float deltaTime) {
		// Start Game!
		if (state.CurrentState() == GameSceneState.NONE && !interfaces.load.isLoading && !m_gameStarted) {
			WeaponLoadOut localLoadOut = new WeaponLoadOut(WeaponLoadOut.InitMethod.PROFILE);
			localLoadOut.DecrementPowerup();

			// Spawn the AI's weapon loadout if the opponent is AI
			if (interfaces.core.opponent.isAi) {
				WeaponLoadOut opponentWeaponLoadOut = new WeaponLoadOut(WeaponLoadOut.InitMethod.AI);
				versusState.SetAi(opponentWeaponLoadOut);
			}

			// Start game!
			versusState.SetState(localLoadOut);

			m_gameStarted = true;
		}

		// Once fading is complete, and the player has chosen to quit, load the title scene
		if ( IsFadeFinished() && m_choseQuit && m_fadeStarted && !m_titleSceneLoaded ) {
			interfaces.connect.Disconnect(DisconnectType.NORMAL);
			scene.state.ShutdownState();
			m_titleSceneLoaded = true;

			// Destroy the HUD so that we dont DEAR DESTRUCTION some other class
			AppMonoManagerBase<PanelManager>.instance.CleanUp();
			NetworkHydra.RegisterHandledRematchInvite();
			interfaces.load.LoadNextScene(1, new Parameters(), LoadSyncMode.SKIP_SYNC);
		}
		// Update timer sounds
		UpdateTimerSounds();
	}

	private void UpdateTimerSounds() {
		if ( interfaces.core.opponent.isMultiplayer && interfaces.connect.wasDisconnected ) {
			interfaces.audio.StopTimerSound();
		} else {
	    	interfaces.audio.PlayTimerSound(elapsedTime);
	    }
	}

	/////////////
	// Actions //
	/////////////

	public void ResetHUD() {
		m_startTime = DateTime.UtcNow;
		m_gamePauseTime = null;
		m_unityPauseTime = null;
	}

	/////////////////
	// Player Data //
	/////////////////

	//Function to setup the Player's Color.
	private void InitColors() {
		m_playerColors = new Color[2];
		
		m_playerColors[0] = new Color32( 182, 14, 5, 255 );  // red
		m_playerColors[1] = new Color32( 119, 117, 113, 255 ); // gray
	}

	public Color GetPlayerColor( int index ) {
		if ( index >= 0 && index < m_playerColors.Length ) {
			return m_playerColors[index];
		}
		Debug.LogError( "Index out of range for m_playerColors" );
		return Color.white;
	}

	//Function to resume game when the player is checking the other popup (Demo, Rematch)
	public void OnResumeGame() {
		AppManagerBase<AnalyticsManager>.instance.RegisterCheckpoint("OnResumeGame");

		if ( BroadcastResumeGame != null ) {
			BroadcastResumeGame();
		}

		if ( state.isPaused ) {
			state.PauseState(false);
			interfaces.audio.UnpauseSounds();

			if ( m_gamePauseTime != null ) {
				this.m_startTime = this.m_startTime != null ? this.m_startTime + (DateTime.UtcNow - (DateTime)m_gamePauseTime) : null;
				m_gamePauseTime = null;
			}
		}
	}

	public void OnSinglePlayerPause() {
		AppManagerBase<AnalyticsManager>.instance.RegisterCheckpoint("OnPauseGame");

		if ( BroadcastPauseGame != null ) {
			BroadcastPauseGame();
		}

		if ( !state.isPaused && !interfaces.core.opponent.isMultiplayer ) {
			state.PauseState(true);
			interfaces.audio.PauseSounds();
			m_gamePauseTime = DateTime.UtcNow;
		}
	}

	//Function to quit a game and go back to main menu
	public void OnSinglePlayerQuit() {

		AppManagerBase<AnalyticsManager>.instance.RegisterCheckpoint("OnQuitGame");
		ProfileManager.instance.SetInt(ProfileEnum.CONSECUTIVE_LOSSES, 0);
		ProfileManager.instance.SetBool( ProfileEnum.FIRST_RUN, false );
		ProfileManager.instance.Save();

		m_choseQuit = true;
		StartFade();
		interfaces.audio.Stop(AudioFeature.MUSIC, 0);
	}

	///////////////////
	// Check Actions //
	///////////////////

	// This method checks to see if the game time is up, and advances gamelogic if needed
	public bool CheckTimeUp(float localTime, float remoteTime) {
		// If we're in war, we don't check for time up
		if (GetWarCount() > 0) {
			return false;
		}

		// If dead man is still active we dont check either
		if ( DeadManController.instance.deadManStatus == DeadManStatus.IN_PROGRESS ) {
			return false;
		}

		// Check if the time limit is up
		if (isTimeUp(localTime) || isTimeUp(remoteTime)) {
			int playerScore = player.score;
			int opponentScore = opponent.score;

			// for testing purposes and making working on cleaning up our UI easier, simulate a win/loss vs tie
			if ( AppManagerBase<AppManager>.instance.cheats.forceTie ) {
				opponentScore = playerScore;
			}

			// We won based on time!
			if (playerScore > opponentScore) {
				SetGameResultState(GameResultState.Result.WIN_TIME, playerScore, opponentScore);
			}
			// We lost based on time
			else if (playerScore < opponentScore) {
				SetGameResultState(GameResultState.Result.LOSE_TIME, playerScore, opponentScore);
			}
			// We tied!
			else {
				SetGameResultState(GameResultState.Result.DRAW, playerScore, opponentScore);
			}

			return true;
		}

		return false;
	}

	// This method deals new cards to any player that has no card left to draw
	public bool CheckOutOfCards() {
		if ( player.HasNoDrawCard() ) {
			//Random seed changes depending on the function. Do not pass a Random instance like System.Random or it will make the game impossible to replay.
			m_deckScript.DealCards( UnityEngine.Random.Range(int.MinValue,int.MaxValue), player);
		}
		if ( opponent.HasNoDrawCard() ) {
			//Random seed changes depending on the function. Do not pass a Random instance like System.Random or it will make the game impossible to replay.
			m_deckScript.DealCards( UnityEngine.Random.Range(int.MinValue,int.MaxValue), opponent);
		}

		return false;
	}

	/////////////////
	// Game Result //
	/////////////////

	public void SetGameResultState(GameResultState.Result result, int playerScore, int opponentScore) {
		// Ignore disconnects, a disconnect message will interrupt the game result screens
		interfaces.connect.IgnoreDisconnects();

		//Handle situation where connection has been disabled, given that this is normally handled in GameResultState
		if ( interfaces.connect.disabled ) {

			GameResultState.Result aiState;

			if ( result == GameResultState.Result.WIN_CARDS || result == GameResultState.Result.WIN_TIME ) {
				aiState = GameResultState.Result.LOSE_TIME;
			} else if ( result == GameResultState.Result.DRAW ) {
				aiState = GameResultState.Result.DRAW;
			} else if ( player.HasNoDrawCard() ) {
				aiState = GameResultState.Result.WIN_CARDS;
			} else {
				aiState = GameResultState.Result.WIN_TIME;
			}

			gameResultState.SetAi(aiState, opponentScore, playerScore);
		}

		// Set the game result state
		gameResultState.SetState(result, playerScore, opponentScore);
	}


	/////////////
	// Network //
	/////////////

	public bool OnConnectAction(ConnectEvent action, Parameters parameters) {
		switch (action) {
			case ConnectEvent.UNAUTHORIZED: {
				break;
			}
			case ConnectEvent.PEER_DISCONNECT: {

				// do this in case the player is on a hotspot and drops the device connection before this is complete
				PosseManager.instance.ReportDisconnect( interfaces.core.opponent.isAi );

				// Doing some fancy stuff to prevent race condition on disconnect

				if ( !reportedQuit ) {
					// Start the timeout coroutine
					AppMonoManagerBase<CoroutineManager>.instance.AddCoroutineCallback(null, null, WORLD_GAMES_TRY_TIMEOUT, TryWorldGamesPlayed, (routine) => {
						// if this succeeds we refund the coins
						if ( !routine.failed ) {
							int betAmount = AppMonoManagerBase<GlobalManager>.instance.player.GetBetAmount();

							if ( betAmount > 0 ) {
								AppManagerBase<CurrencyManager>.instance.RefundCoins(betAmount);
							}
						}
						ShowDisconnectPopup(routine.failed);
					});
				} else {
					// the quit was already reported locally, so just show the popup
					ShowDisconnectPopup(true);
				}

				return true;
			}
		}

		return false;
	}

	private void ShowDisconnectPopup(bool localDisconnect) {
		ConfigManager config = AppManagerBase<ConfigManager>.instance;
		string message = localDisconnect ? "Oops!  You have disconnected from the match." : config.m_stringData.m_errPlayerDisconnectedMsg;

		AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup(config.m_stringData.m_errPlayerDisconnectedTitle, message, PopupButtonType.BACK, delegate(PopupActionButton value) {
			Debug.Log("GameSceneController :: HandlePlayerDisconnect");
			scene.state.ShutdownState();
			m_choseQuit = true;
			StartFade();
			interfaces.audio.Stop(AudioFeature.MUSIC, 0);
		});
	}

	/// this coroutine either succeeds in making a network call or fails to make a network call.  when it fails
	/// it still doesn't fail past this point to make sure the UI properly handles network problems
	private IEnumerator TryWorldGamesPlayed(CoroutineIterator iterator) {
		WWW www = new WWW("https://www.gameserver.example/gqtes/gp_941_get.php?var1=YOUR_KEY_HERE");
		
		while (!www.isDone) {
			if(iterator.CheckCancel() || iterator.CheckTimeout()) {
				// Leave without setting failure...
				Debug.LogWarning ("DisconnectTryGamePlayed stopped: " + iterator.state);
				www.Dispose();
				yield break;
			}

			yield return new WaitForSeconds(0.1f);
		}

		if (www.error != null) {
			Debug.LogWarning ("DisconnectTryGamePlayed WWW failed: " + www.error);

			iterator.SetFailure();
		}

		www.Dispose();
	}


	///////////
	// Other //
	///////////

	public override void OnUnityQuit() {
		// Report game cancellation, since the player crashed or quit their game
		// Save some things in memory, use them to send message here
		Player player = AppMonoManagerBase<GlobalManager>.instance.player;
        GameOpponent opponent = AppMonoManagerBase<GlobalManager>.instance.opponent;
        AppManagerBase<AnalyticsManager>.instance.ReportQuit(opponent.isMultiplayer, opponent.isAi, interfaces.core.GetPlays(), 
			(WeaponPowerup)ProfileManager.instance.GetInt(ProfileEnum.POWER_UP_ITEM),
			player.primaryWeapon, player.primaryUsed, player.secondaryWeapon, player.secondaryUsed);
		if (interfaces.core.opponent.isMultiplayer) {
			// they start count down once disconnection happens since game register unityPause event after unityQuit
			// i make update locally and call start count down on ng decider once game scene is shut down
			PosseManager.instance.ReportLossDisconnect( interfaces.core.opponent.isAi );
		}
	}

	public override void OnUnityPause() {
        //PlayPause tracking
        interfaces.core.ConsecutivePlayPaused();

		if ( interfaces.core.opponent.isMultiplayer ) {
			Debug.Log( "GameSceneController | OnUnityPause" );
			// automatically becomes a loss and a quit
			PosseManager.instance.ReportLossDisconnect( interfaces.core.opponent.isAi );

			if (!reportedQuit) {
				ProfileManager.instance.SetInt( ProfileEnum.ONLINE_QUITS, ProfileManager.instance.GetInt( ProfileEnum.ONLINE_QUITS ) + 1 );

				if ( interfaces.core.opponent.isAi ) {
					ProfileManager.instance.SetInt( ProfileEnum.ONLINE_BOT_QUITS, ProfileManager.instance.GetInt( ProfileEnum.ONLINE_BOT_QUITS ) + 1 );
				}

				reportedQuit = true;
				ProfileManager.instance.Save();
			}

			interfaces.connect.Disconnect( DisconnectType.IMMEDIATE );
		} else {
			OnSinglePlayerPause();
		}

		// We need this check because of the way null values work in C#
		if ( m_gamePauseTime == null ) {
			m_unityPauseTime = DateTime.UtcNow;
		}
	}

	public override void OnUnityResume() {
		//Adjust start time
		if ( m_unityPauseTime != null ) {
			this.m_startTime = this.m_startTime != null ? this.m_startTime + (DateTime.UtcNow - (DateTime)m_unityPauseTime) : null;
			m_unityPauseTime = null;
		}

		Debug.Log( "GameSceneController | OnUnityResume" );
		//If the connection has been lost while the game was suspended let the player know
		if ( interfaces.core.opponent.isMultiplayer && interfaces.connect.disabled ) {
			ConfigManager config = AppManagerBase<ConfigManager>.instance; 
			AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup(config.m_stringData.m_errPlayerDisconnectedTitle, config.m_stringData.m_errPlayerDisconnectedMsg, PopupButtonType.OK, delegate(PopupActionButton value) {
				Debug.Log("GameSceneController :: HandlePlayerDiconnect");
				scene.state.ShutdownState();
				m_choseQuit = true;
				StartFade();
				interfaces.audio.Stop(AudioFeature.MUSIC, 0);
			});
		}

		// If the game is playing resume the timer
		if ( !state.isPaused ) {
			OnResumeGame();
		}
	}
}
