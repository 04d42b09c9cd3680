/*
 * Holds the shared state of one session: the chosen opponent, the two Players and their weapon
 * loadouts, the replay and consecutive-play counters, and the active network mode. InitManager
 * must run before the other calls. It builds the AI opponents, finds or adds the UniSwfManager,
 * starts in no-network mode, links the audio manager and creates the LoadManager, which Update and
 * OnGUI then drive every frame. An opponent is picked by one of the Set...Opponent methods before
 * CreatePlayers, which attaches the opponent's Player to it. The three networking methods swap the
 * NetworkBase component that the NetworkManager's NetworkView observes and relink the LoadManager
 * to the new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GlobalManager : Pelsatia.AppMonoManagerBase<GlobalManager>, CoreInterface
{
	
	private const Pelsatia.DebugFilter.Level DEBUG_LEVEL	= Pelsatia.DebugFilter.Level.WARNINGS;
	private const Pelsatia.DebugFilter.Detail DEBUG_DETAIL	= Pelsatia.DebugFilter.Detail.FUNCTION;
	private const Pelsatia.DebugFilter.Output DEBUG_OUTPUT	= Pelsatia.DebugFilter.Output.UI_LOG;
	/// <summary>
	/// Latency bounds in seconds, passed to NetworkNone.SetLatencyEmulation only in BotNetworking,
	/// so bot matches see 25 to 125 ms delays.
	/// </summary>
	private const float BOT_NETWORK_LATENCY_MIN_SEC = 0.025f;
	private const float BOT_NETWORK_LATENCY_MAX_SEC = 0.125f;
	
	private const int PLAYER_COUNT = 2;
	
	/// <summary>
	/// Static, so the init guard is shared by every instance, and InitManager's setup runs at most
	/// once unless globalManagerIsInited is set back to false.
	/// </summary>
	private static bool m_isInited = false;

	public int m_replayCount		= 0;
	public GameOpponent m_opponent	= null;
	
	// Core references.
	CoreInterface core				{ get { return this; } }

	Player m_player					= null;
	public Player player				{ get { return m_player; } }
	public WeaponLoadOut playerLoadOut	{ get { return m_playerLoadOut; } }
	
	public GameOpponent opponent				{ get { return m_opponent; } }
	public WeaponLoadOut opponentLoadOut		{ get { return m_opponentLoadOut; } }

	public int replayCount					{get { return m_replayCount; } set {m_replayCount = value;}}
	
	UnityEngine.TextAsset m_settingsXml = null;
	
	// Core variables
	public UnityEngine.Coroutine StartGlobalCoroutine( IEnumerator routine ) {
		return base.StartCoroutine( routine );
	}
	public bool globalManagerIsInited { get { return m_isInited; } 
										set { m_isInited = value; } }

	public Color playerColor			{ get { return new Color(1f, 0, 0); } }
	
	// Toggles
	bool m_isReplay = false;
	public bool isReplay	{ get { return m_isReplay; } set { m_isReplay = value; } }
	
	
	BellesWar.AudioManager m_audioManager = null;
	public BellesWar.AudioManager GetAudioManager()
	{
		return m_audioManager;	
	}
	
	UniSwfManager m_uniSwfManager	= null;
	public UniSwfManager uniSwfManager	{ get { return m_uniSwfManager; } set { m_uniSwfManager = value; } }

	
	// Network
	GameObject m_networkManagerObject = null;
	/// <summary>
	/// Looks up the scene object named "NetworkManager" on first use and caches it; while Find
	/// returns null, each later access searches again.
	/// </summary>
	GameObject networkManagerObject {
		get {
			if( m_networkManagerObject == null ) {
				m_networkManagerObject = GameObject.Find( "NetworkManager" );
			}
			return m_networkManagerObject;
		}
	}
	NetworkBase m_networkBase	= null;
	public NetworkBase networkBase	{ get { return m_networkBase; } }
	//Load manager with NetworkLoad
	LoadManager m_loadManager	= null;
	public LoadManager loadManager	{ get { return m_loadManager; } }

	// Gear
	WeaponLoadOut m_playerLoadOut = null;
	WeaponLoadOut m_opponentLoadOut = null;

	public void SetGameLoadOuts(WeaponLoadOut localLoadOut, WeaponLoadOut remoteLoadOut )
	{
		m_playerLoadOut = localLoadOut;
		m_opponentLoadOut = remoteLoadOut;
	}

	GameOpponent[] m_aiOpponents						= null;
 	public AI[] m_opponentAi;
	
	// ARCADE
	List<GameOpponent>						m_opponentsLeft			= null; // Initiated in InitManager().
	
	/// <summary>
	/// Sets a random GameOpponent as an arcade foe.
	/// </summary>
	public void SetRandomAiOpponent() {
		// Clone.
		if( m_opponentsLeft.Count <= 0 ) {
			// An empty pool is refilled from m_aiOpponents, so each pass draws every AI opponent
			// once before any repeats; with three AIs, three calls return each one in random order
			// and the fourth refills. m_opponentsLeft is created in InitManager, so that must run
			// first.
			m_opponentsLeft.Clear();
			for( int i = 0; i < m_aiOpponents.Length; ++i ) {
				m_opponentsLeft.Add( m_aiOpponents[i] );
			}
		}
		
		// Grab one.
		int randomOpponentIndex = new System.Random( (int)DateTime.Now.Ticks ).Next( 0, m_opponentsLeft.Count );
		m_opponent = m_opponentsLeft[randomOpponentIndex];
		m_opponentsLeft.RemoveAt( randomOpponentIndex );
	}
	
	
	
	/// <summary>
	/// Sets a random bot opponent with an associated aiType
	/// this is used when connected to the network as all of the
	/// game play happens 100% local. 
	/// </summary>
	public void SetRandomBotOpponent()
	{
		// One Random instance supplies both picks below, so the AI type and the bot identity are
		// drawn independently and a bot's name is not tied to its AI.
		BotConfig config = Pelsatia.AppManagerBase<Pelsatia.ConfigManager>.instance.GetConfig<BotConfig>( BotConfig.AssetInfo() );
		
		// - Select a random composite opponent.
		System.Random random = new System.Random((int)DateTime.Now.Ticks);
		
		// - Select a random AI type.
		int randomAiIndex = random.Next( 0, m_opponentAi.Length );
		AI randAi = m_opponentAi[randomAiIndex];
		
		// - Select random gamertag.
		int randomTagIndex = random.Next(0, config.m_bots.Count);
		BotConfig.Bot bot = config.m_bots[randomTagIndex];
		string name = bot.m_shortName;
		string avatarId = bot.m_avatarId;
		
		// uniqueName comes from the config entry, while the displayed name is the bot's short
		// name.
		m_opponent = new GameOpponent(GameOpponent.Style.NETWORK_BOT, name, avatarId, randAi);
		m_opponent.uniqueName = bot.m_uniqueName;
		// Bot picks raise the same counter as real network opponents and rematches, so
		// consecutivePeerConnects does not tell them apart; only ClearConsecutivePeerConnects
		// resets it.
		m_consecutivePeerConnects++;
	}

	
	/// <summary>
	/// Sets the invited bot opponent.
	/// </summary>
	/// 
	public void SetRematchBotOpponent()
	{
		// Name, avatar and AI type come from RematchManager.botOpponentInfo, and the bot name also
		// serves as uniqueName.
		BotInvitationInfo info		= RematchManager.botOpponentInfo;
		m_opponent					= new GameOpponent( GameOpponent.Style.NETWORK_BOT, info.botName, info.avatarId, info.aiType );
		m_opponent.uniqueName		= info.botName;
		m_consecutivePeerConnects++;
	}
	
	int m_consecutivePeerConnects	= 0;
	public int consecutivePeerConnects { get { return m_consecutivePeerConnects; } }
	public void ClearConsecutivePeerConnects() {
		m_consecutivePeerConnects = 0;
	}
	
	/// <summary>
	/// Sets the network opponent.
	/// </summary>
	/// 
	
	public void SetNetworkOpponent( string name, string avatarId ) {
		// A human network opponent gets no AI, unlike the bot styles.
		m_opponent = new GameOpponent( GameOpponent.Style.NETWORK, name, avatarId, null );
		m_consecutivePeerConnects++;
	}
	
	/// <summary>
	/// Creates the Players to be used in the arcade game according to static Configs.
	/// </summary>
	public void CreatePlayers( int seed, CardDeck deck, WeaponLoadOut localLoadOut, WeaponLoadOut remoteLoadOut)
	{		
		// Both players share the seed and deck, and the loadouts are swapped so that each side
		// sees its own as local. m_opponent must already be set or the next line throws. The
		// loadouts are not stored here; SetGameLoadOuts does that separately.
		m_player					= new Player( seed, Player.Who.PLAYER, deck, localLoadOut, remoteLoadOut );
		m_opponent.SetPlayer(new Player( seed, Player.Who.OPPONENT, deck, remoteLoadOut, localLoadOut ));
	}
	
	// THE ALL POWERFUL CLEAR!!!!
	public void ClearPlayers() {
		// The opponent is cleared too, so a new one must be picked before CreatePlayers runs
		// again; the AI list and the arcade pool are kept.
		m_player = null;
		m_playerLoadOut = null;
		m_opponent = null;
		m_opponentLoadOut = null;
	}
	
	///We now need to keep track of consecutivePlays in GM - we moved this from BellesWarApp
	private int m_consecutivePlays = 0;
	private int m_consecutivePlaysMultiplayer = 0;
	public int GetPlays() { return m_consecutivePlays; }
	public void AddPlay() {++m_consecutivePlays;}
	
	public int GetMultiplays() { return m_consecutivePlaysMultiplayer; }
	public void AddMultiplay() { ++m_consecutivePlaysMultiplayer; }
	public void ResetMultiplays () { m_consecutivePlaysMultiplayer = 0; }
	
	private bool m_consecutivePlaysPaused = false;
	/// <summary>
	/// Pausing only raises a flag. Both play counters are zeroed at the next
	/// CheckConsecutivePlayPause call, and until then they keep counting.
	/// </summary>
	public void ConsecutivePlayPaused() {m_consecutivePlaysPaused = true;}
	public void CheckConsecutivePlayPause() {
		if( m_consecutivePlaysPaused ) {
			m_consecutivePlays = 0;
			m_consecutivePlaysMultiplayer = 0;
			m_consecutivePlaysPaused = false;
		}
	}
	
	
	
	//----------------------BASE CLASS METHODS-------------------------------------------
	protected override void OnConstruct( ref Pelsatia.DebugFilter.Level level, ref Pelsatia.DebugFilter.Detail detail, ref Pelsatia.DebugFilter.Output output, ref string spacer )
	{
		level = Pelsatia.DebugFilter.Level.WARNINGS;
		detail = Pelsatia.DebugFilter.Detail.FUNCTION;
		output = Pelsatia.DebugFilter.Output.UI_LOG;
	}
	
	protected override void OnAwake()
	{
	}
	
	protected override void OnStart()
	{
	}
	
	public void InitManager()
	{
		// Runs once per m_isInited, so repeat calls leave the existing opponents, managers and
		// network untouched.
		if( m_isInited == false )
		{
			// AI
			if( m_opponentAi.Length > 0 ) {
				// Each AI asset becomes an AI-style opponent that takes its character name and
				// avatar.
				m_aiOpponents = new GameOpponent[m_opponentAi.Length];
				for( int i = 0; i < m_opponentAi.Length; ++i ) {
					AI ai = m_opponentAi[i];
					m_debug.LogVerbose( "Creating AI: " + ai.m_characterName );
					m_aiOpponents[i] = new GameOpponent( GameOpponent.Style.AI, ai.m_characterName, ai.m_avatarId, ai );
				}
			}
			else {
				// With no AI assets, a single placeholder with an empty avatar and a fresh AI
				// instance is made, so m_aiOpponents[0] always exists for the default opponent.
				m_debug.LogError( "No AI defined and creating default!" );
				m_aiOpponents = new GameOpponent[1];
				m_aiOpponents[0] = new GameOpponent( GameOpponent.Style.AI, "<Anonymous>", string.Empty, ScriptableObject.CreateInstance( typeof(AI) ) as AI );
			}
			
			// The pool starts empty, so the first SetRandomAiOpponent fills it.
			m_opponentsLeft = new List<GameOpponent>();
			
			//start with the first opponent, then shuffle
			m_opponent = m_aiOpponents[0];
			
			// UniSwfManager.
			if( m_uniSwfManager == null ) {
				// The object named "UniSwfManager" must exist in the scene. Its component is
				// reused if present and added otherwise.
				GameObject uniSwfObject = GameObject.Find( "UniSwfManager" );
				if( uniSwfObject.GetComponent<UniSwfManager>() != null ) {
					m_uniSwfManager = uniSwfObject.GetComponent<UniSwfManager>();
				}
				else {
					uniSwfObject.AddComponent<UniSwfManager>();
					m_uniSwfManager = uniSwfObject.GetComponent<UniSwfManager>();
				}
			}
			
			// default to local networking
			if(m_networkManagerObject == null )
			{
				m_networkManagerObject = GameObject.Find("NetworkManager");
				// Setting no-network mode here gives m_networkBase a value before
				// CreateLoadManager reads its loadNetwork below.
				NoNetworking();
			}

			if( m_audioManager == null ) {
				GameObject audioManager = GameObject.Find("AudioManager");
				m_audioManager = audioManager.GetComponent<BellesWar.AudioManager>();
				// Gets the UniSwfManager resolved above, which is why that step comes first.
				m_audioManager.InitUniSwfManager(m_uniSwfManager);
			}
			
			if ( m_loadManager == null ) {
				CreateLoadManager();
			}
			m_isInited = true;
		}
	}

	public void CreateLoadManager()
	{
		// The LoadManager starts on the current network's load interface; later mode switches
		// relink it through LinkNetworkInterface.
		m_loadManager = new LoadManager( m_networkBase.loadNetwork, this );
	}
	
	void OnGUI()
	{
		if ( m_loadManager != null ) {
			// Both the GUI pass and the per-frame update are skipped until the LoadManager exists.
			m_loadManager.RunGui();
		}
	}
	
	void Update()
	{
		if( m_loadManager != null ) {
			m_loadManager.RunUpdate( Time.deltaTime );
		}
	}
	
	public void UnityNetworking() {
		// Every mode switch follows the same order: detach and destroy the old component, add the
		// new one, link it to this manager, then make the NetworkView observe it. The
		// NetworkManager object must carry a NetworkView.
		NetworkView networkView = networkManagerObject.GetComponent<NetworkView>();
		RemovePreviousNetworking( networkView );
		m_networkBase = networkManagerObject.AddComponent<NetworkHydra>();
		m_networkBase.LinkInterfaces( this );
		networkView.observed = m_networkBase;
		
		// Clear out old networking, then link to new netwokring.
		if( m_loadManager != null ) {
			m_loadManager.LinkNetworkInterface( m_networkBase.loadNetwork );
		}
	}
	
	public void BotNetworking() {
		NetworkView networkView = networkManagerObject.GetComponent<NetworkView>();
		RemovePreviousNetworking( networkView );
		NetworkNone networkNone = networkManagerObject.AddComponent<NetworkNone>();
		m_networkBase = networkNone;
		m_networkBase.LinkInterfaces( this );
		// Bot mode uses the same NetworkNone component as offline mode, but adds emulated latency.
		networkNone.SetLatencyEmulation(BOT_NETWORK_LATENCY_MIN_SEC, BOT_NETWORK_LATENCY_MAX_SEC);
		networkView.observed = m_networkBase;
		
		// Clear out old networking, then link to new netwokring.
		if( m_loadManager != null ) {
			m_loadManager.LinkNetworkInterface( m_networkBase.loadNetwork );
		}
	}
	
	public void NoNetworking() {
		NetworkView networkView = networkManagerObject.GetComponent<NetworkView>();
		RemovePreviousNetworking( networkView );
		m_networkBase = networkManagerObject.AddComponent<NetworkNone>();
		m_networkBase.LinkInterfaces( this );
		networkView.observed = m_networkBase;
	
		// Clear out old networking, then link to new netwokring.
		if( m_loadManager != null ) {
			m_loadManager.LinkNetworkInterface( m_networkBase.loadNetwork );
		}
	}

	/// <summary>
	/// Whatever the view observes is treated as a NetworkBase. It is detached from the view before
	/// being shut down and destroyed, and Unity's Destroy removes it only at the end of the frame.
	/// </summary>
	void RemovePreviousNetworking( NetworkView networkView ) {
		if( networkView.observed != null ) {
			NetworkBase networkBase = networkView.observed as NetworkBase;
			networkView.observed = null;
			networkBase.Shutdown();
			Destroy( networkBase );
		}
	}

	public void DontDestroyChildrenOnLoad()
	{
		// Keeps the AI assets alive across scene loads; m_aiOpponents is built in InitManager, so
		// that must run first.
		foreach( GameOpponent opponent in m_aiOpponents )
			DontDestroyOnLoad( opponent.ai );
	}
	
	public void DestroyManagers()
	{
	}
}
