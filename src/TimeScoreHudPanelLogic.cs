/*
 * Runs the in-game HUD that shows both players' scores and a countdown timer. Initialize looks up
 * the labels under the HUD container, gives the player and opponent a way to fetch their score
 * label object, subscribes to their score broadcasts and to the dead man intro's start event, and
 * then shows the current scores. Update recomputes the remaining time every frame and splits it
 * into four single-digit labels. Uninitialize removes the handlers that Initialize added.
 */
using UnityEngine;
using Holoville.HOTween;
using BellesWar;
using Pelsatia;


public class TimeScoreHudPanelLogic : Pelsatia.PanelLogicBase 
{
	// Hud Container
	[SerializeField]
	private GameObject m_hudContainer = null;
	
	/// <summary>
	/// This texture's colour is tweened to opaque white when the dead man intro state starts.
	/// </summary>
	[SerializeField]
	private GameObject m_deadManHorns = null;
	
	// Score Variables
	private UILabel m_playerScoreLabel = null;
	private UILabel m_opponentScoreLabel = null;
	
	// Timer Variables
	private UILabel m_timerMinTensLabel = null;
	private UILabel m_timerMinUnitsLabel = null;
	
	private UILabel m_timerSecTensLabel = null;
	private UILabel m_timerSecUnitsLabel = null;
	
	// Game state controller
	private GameSceneController m_sceneController = null;
	
	public override void Initialize()
	{
		LoadAssetBundleTextures();
		
		m_sceneController = GameObject.Find("SceneController").GetComponent<GameSceneController>();
	
		m_opponentScoreLabel = m_hudContainer.transform.Find("OpponentScoreLabel").GetComponent<UILabel>();
		m_playerScoreLabel = m_hudContainer.transform.Find("PlayerScoreLabel").GetComponent<UILabel>();
		m_timerMinTensLabel = m_hudContainer.transform.Find("TimeMinTensLabel").GetComponent<UILabel>();
		m_timerMinUnitsLabel = m_hudContainer.transform.Find("TimeMinUnitsLabel").GetComponent<UILabel>();
		m_timerSecTensLabel = m_hudContainer.transform.Find("TimeSecTensLabel").GetComponent<UILabel>();
		m_timerSecUnitsLabel = m_hudContainer.transform.Find("TimeSecUnitsLabel").GetComponent<UILabel>();
		
		// These delegates read the cached labels when they are called, so the player and opponent
		// can ask for their score label object at any later time.
		m_sceneController.player.RequestScoreLabelObject = delegate() {
			return m_playerScoreLabel.gameObject;
		};
		
		m_sceneController.opponent.RequestScoreLabelObject = delegate() {
			return m_opponentScoreLabel.gameObject;
		};
	
		UIEventListener.Get( m_hudContainer.transform.Find("HudButton").gameObject ).onClick = this.HornClicked;
		
		// One handler serves both sides; OnAddScore tells them apart by the Who value it receives.
		m_sceneController.player.BroadcastAddScore += OnAddScore;
		m_sceneController.opponent.BroadcastAddScore += OnAddScore;
		
		UpdatePlayerScore(m_sceneController.player.score);
		UpdateOpponentScore(m_sceneController.opponent.score);
		
		// Dead man intro state deals with showing and hiding the dead man horns
		m_sceneController.deadManIntroState.
			RegisterStateEvent(FadeInDeadManHorns, StateEventType.START);
	}
	
	private void FadeInDeadManHorns(Parameters p)
	{
		HOTween.To(m_deadManHorns.GetComponent<UITexture>(), 0.25f, new TweenParms()
			.Prop("color", new Color(1f, 1f, 1f, 1f)).Ease( EaseType.Linear ));
	}
	
	#region Callback Methods
	private void HornClicked(GameObject sender)
	{
		audioManager.Play( BellesWar.AudioClipGroupName.SFX_HUD_TAP );
	}
	#endregion
	
	#region Addscore
	/// <summary>
	/// The points value is written straight into the label as the shown score, not added to the
	/// label's current number; any Who other than PLAYER or OPPONENT is ignored.
	/// </summary>
	private void OnAddScore(Player.Who who, int points)
	{
		if( who == Player.Who.PLAYER ) {
			UpdatePlayerScore(points);
		} else if( who == Player.Who.OPPONENT ) {
			UpdateOpponentScore(points);
		}
	}
	
	/// <summary>
	/// The D4 format pads to at least four digits, so 42 shows as 0042, while 12345 keeps all five
	/// digits.
	/// </summary>
	private void UpdatePlayerScore( int newScore )
	{
		// Score will be formatted to 4 0's padded, e.g. '0001'
		m_playerScoreLabel.text = newScore.ToString("D4");
	}
	
	private void UpdateOpponentScore( int newScore )
	{
		// Score will be formatted to 4 0's padded, e.g. '0001'
		m_opponentScoreLabel.text = newScore.ToString("D4");
	}
	
	#endregion
	
	/// <summary>
	/// Remaining time is the configured maximum minus the elapsed time, which goes negative once
	/// the elapsed time passes the maximum.
	/// </summary>
	private void Update()
	{
		UpdateTimer(ConfigManager.instance.gameConfig.m_maxTime - m_sceneController.elapsedTime);
	}
	
	/// <summary>
	/// The cast drops fractional seconds: 125.7 becomes 125, giving 2 minutes and 5 seconds, the
	/// strings 02 and 05, and the digit labels 0, 2, 0 and 5. Zero or negative time leaves both at
	/// 0 and shows 00:00.
	/// </summary>
	private void UpdateTimer( float limitTime )
	{
		int mins = 0;
		int secs = 0;
		
		if( limitTime > 0.0f ) {
			mins = ((int)limitTime / 60);
			secs = ((int)limitTime % 60);
		}
		
		string m = mins.ToString("d2");
		string s = secs.ToString("d2");
		
			
		// Minutes
		m_timerMinTensLabel.text = m.Substring(0, 1);
		m_timerMinUnitsLabel.text = m.Substring(1, 1);
		
		// Seconds
		m_timerSecTensLabel.text = s.Substring(0, 1);
		m_timerSecUnitsLabel.text = s.Substring(1, 1);
	}
	
	/// <summary>
	/// Removing the same three handlers stops a torn-down panel from receiving score or intro
	/// events.
	/// </summary>
	public override void Uninitialize ()
	{
		m_sceneController.player.BroadcastAddScore -= OnAddScore;
		m_sceneController.opponent.BroadcastAddScore -= OnAddScore;
		
		m_sceneController.deadManIntroState.
			UnregisterStateEvent(FadeInDeadManHorns, StateEventType.START);
	}
}
