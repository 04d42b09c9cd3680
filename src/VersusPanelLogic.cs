/*
 * Plays the versus intro that shows the player and opponent before a match, then moves the game
 * into its next state. Initialize hides the versus container and both image groups, fills in names
 * and avatars, and starts a background request that posts a form and logs the reply. Activate with
 * a forward reason builds and plays a timed sequence: the background fades in, whoosh sounds play,
 * both image groups slide in from opposite sides, the versus container appears with an impact
 * sound, and after a pause AnimationComplete picks the bet state or the ready state. Uninitialize
 * cancels the request if it is still running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using BellesWar;
using Pelsatia;

public class VersusPanelLogic : Pelsatia.PanelLogicBase 
{
	/// <summary>
	/// These values are posted as form fields by UpdateWorldGamesPlayedRequest.
	/// </summary>
	private const string POST_URL = "https://stats.example/gqtes/gp_941_process.php";
	
	private const string POST_FIELD_NAME = "key";
	private const string POST_FIELD_VALUE = "YOUR_API_KEY";
	private const string POST_FIELD_VERSION = "ver";
	
	// Versus Screen Images
	private UITexture m_versusStatePlayerImage;
	private UITexture m_versusStateOpponentImage;
	
	// Cache game controller
	private GameSceneController m_sceneController = null;
	
	// References, all set from the prefab editor
	[SerializeField]
	private UILabel m_versusStatePlayerName = null;
	[SerializeField]
	private UILabel m_versusStateOpponentName = null;
	
	private float m_elapsedTime = 0;
	
	[SerializeField]
	private Transform m_playerImages = null;
	
	[SerializeField]
	private Transform m_opponentImages = null;
	
	[SerializeField]
	private UITexture m_backgroundTexture = null;
	
	[SerializeField]
	private GameObject m_versusContainer = null;
	
	/// <summary>
	/// The handle is kept so Uninitialize can cancel the request.
	/// </summary>
	private CoroutineInterface m_updateWorldGamesPlayedRequest = null;
	
	/// <summary>
	/// Everything shown by the animation starts hidden here, so before Activate only the background
	/// is visible.
	/// </summary>
	public override void Initialize()
	{
		LoadAssetBundleTextures();
		
		m_versusContainer.SetActive(false);
		
		m_sceneController = GameObject.Find("SceneController").GetComponent<GameSceneController>();
		
		// Find all our sprites and assign the atlas's images to them
		m_versusStateOpponentName = m_opponentImages.Find("OpponentNameLabel").GetComponent<UILabel>();
		m_versusStatePlayerName = m_playerImages.Find("PlayerNameLabel").GetComponent<UILabel>();
		
		// Find all our sprites and assign the atlas's images to them
		m_versusStateOpponentImage = m_opponentImages.Find("OpponentSprite").GetComponent<UITexture>();
		m_versusStatePlayerImage = m_playerImages.Find("PlayerSprite").GetComponent<UITexture>();
		
		// Start disabled so we see the petals anim first
		m_playerImages.gameObject.SetActive(false);
		m_opponentImages.gameObject.SetActive(false);
		
		// Setup our labels and sprites
		ShowPlayerProfile();
		SetupLabels();
		SetupSprites();
		
		m_updateWorldGamesPlayedRequest = CoroutineManager.instance.AddCoroutine(null, null, 0, UpdateWorldGamesPlayedRequest);
	}
	
	public override void Activate(Pelsatia.PanelActivation reason)
	{
		if( reason == Pelsatia.PanelActivation.FORWARD ) {
			StartAnimation();	// Immediately start the sweet versus animation
		}
	}
	
	#region Animation HOTween Callbacks
	/// <summary>
	/// The first parameter is the object passed as the last argument of InsertCallback; the as-cast
	/// yields null for anything that is not an AudioClip, and then nothing plays.
	/// </summary>
	private void PlaySound( TweenEvent tweenEvent )
	{
		var clip = (tweenEvent.parms[0] as AudioClip);
		if( clip != null ) {
			audioManager.PlaySound( clip, -1.0f, -1.0f );
		}
	}
	
	/// <summary>
	/// When an account is available, the profile is reloaded first and the bet state is entered
	/// only from the success callback; a failed reload only logs an error, and no state is entered.
	/// Without an account the ready state is entered at once. In both branches SetAi is called
	/// before SetState when the opponent is AI.
	/// </summary>
	private void AnimationComplete()
	{
		// VersusPanelLogic handles the update and state transition now.
		if( AccountManager.isAccountAvailable == true ) {
			AccountManager.instance.ReloadProfile( delegate(bool isSuccess){
				if( isSuccess == true ) {
					if( m_sceneController.interfaces.core.opponent.isAi == true ) {
						m_sceneController.betState.SetAi();
					}
					m_sceneController.betState.SetState();
				} else {
					Debug.LogError("Error while reloading profile in AnimationComplete.");
				}
			});
		} else {
			if( m_sceneController.interfaces.core.opponent.isAi == true ) {
				m_sceneController.readyState.SetAi();
			}
			m_sceneController.readyState.SetState(0);
		}
	}
	
	private void StartAnimation()
	{
		float dimDuration = 0.35f;
		TweenParms dimmerParms =  new TweenParms().Prop("alpha", 0f).Ease(EaseType.EaseInExpo);
		
		float petalsDuration = 0.15f;
		
		float imagesDuration = 0.25f;
		// From tweens move toward the current value, so the player images start 1000 units to the
		// right and the opponent images 1000 units to the left, then land at their editor
		// positions with y and z unchanged.
		TweenParms imagesParms = new TweenParms().Prop("localPosition", new Vector3(1000, m_playerImages.localPosition.y,m_playerImages.localPosition.z)).Ease(EaseType.EaseInElastic);
		TweenParms imagesParms2 = new TweenParms().Prop("localPosition", new Vector3(-1000, m_opponentImages.localPosition.y,m_opponentImages.localPosition.z)).Ease(EaseType.EaseInElastic);
		
		float versusContainerStart = 0.4f;
		float versusContainerDuration = 0.25f;
		
		Sequence _sequence = new Sequence();
		float position = 0.0f;
		
		// Fade dim
		_sequence.Insert( position, HOTween.From(m_backgroundTexture, dimDuration, dimmerParms) );
		// The value returned by AppendInterval becomes the time at which the next steps are
		// inserted, so each padded interval pushes the later sounds, slides and pop further back.
		position = _sequence.AppendInterval( dimDuration );
		
		// Petals swipe in
		_sequence.InsertCallback( position, PlaySound, audioManager.GetClip(BellesWar.AudioClipGroupName.SFX_WHOOSH_1));
		_sequence.InsertCallback( position, PlaySound, audioManager.GetClip(BellesWar.AudioClipGroupName.SFX_WHOOSH_2));
		
		position = _sequence.AppendInterval( petalsDuration );
		// The image groups stay hidden through the whoosh phase and are activated at the moment
		// their slide tweens begin.
		_sequence.InsertCallback( position, (param) => {
			m_opponentImages.gameObject.SetActive( true );
			m_playerImages.gameObject.SetActive( true );
		});
		
		_sequence.Insert( position, HOTween.From( m_playerImages, imagesDuration, imagesParms) );
		_sequence.Insert( position, HOTween.From( m_opponentImages, imagesDuration, imagesParms2) );
		
		position = _sequence.AppendInterval( versusContainerStart );
		_sequence.InsertCallback( position, PlaySound, audioManager.GetClip(BellesWar.AudioClipGroupName.SFX_IMPACT_1));
		
		_sequence.InsertCallback( position, (param) => {
			m_versusContainer.SetActive( true );
		});
		
		// The versus container shrinks from 50 times size to its own scale on x and y, with z
		// unchanged.
		_sequence.Insert( position, HOTween.From( m_versusContainer.transform, versusContainerDuration, new TweenParms().Prop("localScale", new Vector3( 50f, 50f, m_versusContainer.transform.localScale.z)).Ease( EaseType.Linear )));
		
		// Play sweet delay
		position = _sequence.AppendInterval( 0.75f );
		// Appended after the final 0.75 second pad, this runs once the rest of the sequence has
		// played.
		_sequence.AppendCallback( AnimationComplete );
		
		_sequence.Play();
	}
	#endregion
	
	// Coroutine to send appirater-style request to see how many games have been played.
	private IEnumerator UpdateWorldGamesPlayedRequest(CoroutineIterator routine)
	{
        // The form carries the key field and the app version; the coroutine then waits until the
        // request finishes.
        WWWForm form = new WWWForm();
        form.AddField( POST_FIELD_NAME, POST_FIELD_VALUE );
		form.AddField( POST_FIELD_VERSION, Pelsatia.AppManager.version );
		
        WWW www = new WWW( POST_URL, form );
        yield return www;
		
		// Update world games played, if we were not cancelled or timed-out.
		if( !routine.completed && 
			!routine.CheckTimeout() && 
			!routine.CheckCancel() ){
			if( www.error == null ) {
				Debug.Log("Games played request succeeded!: " + www.text);
			} else {
				Debug.LogError("Games played request failed!: " + www.error);
			}
		}
		// The request is disposed whether or not the result was logged.
		www.Dispose();
	}
	
	#region Profile/Spite Initialization
	
	private void ShowPlayerProfile()
	{
		var image = AvatarManager.instance.GetAvatarImageById(AccountManager.instance.avatarId);
		// The unique name is shown when it is set; otherwise the fixed default is used.
		m_versusStatePlayerName.text = AccountManager.instance.CheckHydraUniqueNameSet() ? AccountManager.instance.GetHydraUniqueName(false) : "Player";	// default name
		m_versusStatePlayerName.MarkAsChanged();
		
		m_versusStatePlayerImage.mainTexture = image;
		m_versusStatePlayerImage.MarkAsChanged();
	}
	
	// Setup v screen name labels
	private void SetupLabels()
	{		
		m_versusStatePlayerName.text = AccountManager.instance.CheckHydraUniqueNameSet() ? AccountManager.instance.GetHydraUniqueName(false) : "Player";	// default name
		m_versusStatePlayerName.MarkAsChanged();
		
		// The opponent's plain name is used only when uniqueName is null; an empty unique name is
		// shown as it is.
		m_versusStateOpponentName.text = coreInterface.opponent.uniqueName != null ? coreInterface.opponent.uniqueName : coreInterface.opponent.name;
		m_versusStateOpponentName.MarkAsChanged();
		
	}
	
	// Setup v screen images
	private void SetupSprites()
	{
		m_versusStatePlayerImage.mainTexture = AvatarManager.instance.GetAvatarImageById(AccountManager.instance.avatarId);
		m_versusStatePlayerImage.MarkAsChanged();
		
		m_versusStateOpponentImage.mainTexture = AvatarManager.instance.GetAvatarImageById(coreInterface.opponent.avatarId);
		m_versusStateOpponentImage.MarkAsChanged();
	}
	
	#endregion
	
	/// <summary>
	/// Depends on Initialize having stored the handle, since RequestCancel is called on it without
	/// a null check.
	/// </summary>
	public override void Uninitialize()
	{
		// Cancel the update world games played request.
		m_updateWorldGamesPlayedRequest.RequestCancel();
	}
	
	#region Aspect ratio changed -> re layout
	/// <summary>
	/// Other orientations centre both names.
	/// </summary>
	public override void SetLayout(Pelsatia.AspectRatio aspect)
	{
		var orientation = aspect.GetOrientation();
		
		if( orientation == Pelsatia.AspectRatio.LANDSCAPE ) {

			// Landscape has a slightly larger nameplate, need to tweek the name labels to be centered in the nameplate
			m_versusStateOpponentName.pivot = UIWidget.Pivot.Left;
			m_versusStatePlayerName.pivot = UIWidget.Pivot.Right;
			
		} else {
			
			m_versusStateOpponentName.pivot = UIWidget.Pivot.Center;
			m_versusStatePlayerName.pivot = UIWidget.Pivot.Center;
			
		}
	}
	#endregion
}
