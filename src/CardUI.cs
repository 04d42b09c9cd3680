/*
 * Places one playing card in the scene and animates it between positions and between face-up and
 * face-down rotations. Init sets the card's textures, depth and layout offsets. SlideCard and
 * FlipCard only record a start state, an end state and a delay. Update then interpolates between
 * them each frame, plays any queued sounds, snaps to the end state and fires the callback. Layout
 * offsets come from SetupAspectRatio, which Init registers with PanelManager and OnDestroy
 * unregisters; Init or SetOrientation must run first so m_transform is set.
 */
using UnityEngine;
using BellesWar;
using Deck = BellesWar.DeckManager.Deck;
using Pelsatia;

public class CardUI : MonoBehaviour {

	/// <summary>
	/// Added to z for the whole of a flip when FlipCard gets offsetZ true; the final snap to
	/// m_finalPosition drops it again.
	/// </summary>
	private const float CARD_FLIP_Z_POSITION = -50.0f;
	public const float CARD_BACK_ANGLE = 0.0f;
	public const float CARD_FACE_ANGLE = 180.0f;
	/// <summary>
	/// Multiplied by depth and added to z, so a card at depth 4 sits 0.25 lower in z than one at
	/// depth 0.
	/// </summary>
	public const float CARD_THICKNESS = -0.0625f;
	public const float CARD_WIDTH = 140.0f;
	/// <summary>
	/// Extra x spacing between play positions, applied only in landscape by OffsetPlayPosition.
	/// </summary>
	private const float WAR_CARD_OFFSET_X = 100.0f;


	public enum View{
		FACE,
		REVERSE
	}

	/// <summary>
	/// Flags, so several sounds can be pending in m_animSounds at once; PlaySound takes them out
	/// one per call.
	/// </summary>
	[System.Flags]
	public enum CardSounds{
		NONE = 0,
		DEAL = 1 << 0,
		TAKE = 1 << 1,
		FLIP = 1 << 2
	}

	private Card m_cardObject;
	private View m_view;
	private bool m_isAnimating;
	private CardUIAnimationDone m_animationDelegate;
	/// <summary>
	/// Built up with |= by SlideCard and FlipCard and only cleared bit by bit in PlaySound, so
	/// sounds queued by an earlier call still play.
	/// </summary>
	private CardSounds m_animSounds;
	private Vector3 m_initialPosition, m_finalPosition;
	private Vector3 m_initialAngle;
	private Vector3 m_finalAngle;
	private View m_finalView;
	private float m_animationOffsetZ;
	private float m_animationDelay;
	private float m_animationTime;
	private float m_animationTimer;

	/// <summary>
	/// Per-war-round layout shifts, multiplied by the war count in SlideCard and set by
	/// SetupAspectRatio.
	/// </summary>
	private float m_warRoundOffsetY;
	private float m_warRoundOffsetX;
	private float m_aspectRatioYOffset;

	private GameObject m_reversePlane;
	private GameObject m_facePlane;
	private Transform m_transform;

	private bool m_isWarCard;

	public bool isWarCard{
		get{ return m_isWarCard; }
	}

	public CardUI.View cardView{
		get{ return m_view; }
	}

	public bool isAnimating{
		get { return m_isAnimating; }
	}

	GameObject gameSceneControllerObject;
	Deck m_deck;

	GameSceneController sceneController;
	Player.Who m_owner;

	public void Init(Card card, Vector3 position, View view, int depth, Deck deck, Player player){

		m_cardObject = card;
		m_view = view;
		m_owner = player.whoAmI;

		gameSceneControllerObject = GameObject.Find("SceneController");
		sceneController = gameSceneControllerObject.GetComponent<GameSceneController>();
		m_deck = deck;

		

		m_facePlane = transform.Find("FacePlane").gameObject;
		m_reversePlane = transform.Find("ReversePlane").gameObject;

		// A y rotation of 180 shows the face plane and 0 shows the reverse plane.
		Vector3 rotation = new Vector3(0, m_view == View.FACE ? CARD_FACE_ANGLE : CARD_BACK_ANGLE, 0);

		position.z += depth*CARD_THICKNESS;

		m_transform = transform;
		m_transform.position = position;
		m_transform.rotation = Quaternion.Euler(rotation);

		if(m_cardObject != null){
			UpdateTexture();
		}else{
			Debug.LogError("m_cardObject is null!");
		}

		// Applies the current layout now and again on every later aspect change; this needs
		// m_transform, which was assigned above.
		SetupAspectRatio(PanelManager.GetAspectRatio());
		PanelManager.instance.AddAspectRatioChangeMethod(SetupAspectRatio);

		m_isAnimating = false;
	}

	/// <summary>
	/// Snaps the card without animating. An animation already running keeps going and overwrites
	/// this pose on the next frame.
	/// </summary>
	public void SetOrientation(Vector3 position, View view, int depth){
		m_view = view;		
		Vector3 rotation = new Vector3(0, m_view == View.FACE ? CARD_FACE_ANGLE : CARD_BACK_ANGLE, 0);
		
		position.z += depth*CARD_THICKNESS;
		
		m_transform = transform;
		m_transform.position = position;
		m_transform.rotation = Quaternion.Euler(rotation);

	}

	public void SetVisible(bool visible){

		if(m_facePlane != null){
			m_facePlane.SetActive(visible);
		}

		if(m_reversePlane != null){
			m_reversePlane.SetActive(visible);
		}

	}

	/// <summary>
	/// Keeps the card's current x and y rotation and view, and only sets the target z roll, so a
	/// slide never turns the card over.
	/// </summary>
	public void SlideCard(Vector3 finalPosition, int depth, float finalAngle, float animationDelay, float animationTime, CardSounds soundType, CardUIAnimationDone callback = null, bool warCard = false)
	{
		m_initialPosition = m_transform.position;
		m_initialAngle = m_transform.rotation.eulerAngles;
		
		m_animationOffsetZ = 0f;

		m_isWarCard = warCard;
		
		m_finalPosition = finalPosition;
		m_finalPosition.z += depth*CARD_THICKNESS;
		
		m_finalAngle = m_transform.rotation.eulerAngles;
		m_finalAngle.z = finalAngle;

		m_finalView = m_view;

		// War cards sit half a round back. With a war count of 2 and warCard true this gives 1.5;
		// in landscape that shifts x by 40 × 1.5 = 60 and y by −25 × 1.5 − 20 = −57.5 for the
		// player.
		float warCount = (sceneController != null ? sceneController.GetWarCount() : 0) - (warCard ? 0.5f : 0);

		m_finalPosition = new Vector3(m_finalPosition.x + (m_warRoundOffsetX) * warCount,
										m_finalPosition.y + (m_warRoundOffsetY) * warCount + m_aspectRatioYOffset,
										m_finalPosition.z);
		
		m_animationDelay = animationDelay;
		m_animationTime = animationTime;
		m_animationTimer = 0.0f;
		
		m_isAnimating = true;
		m_animSounds |= soundType;
		m_animationDelegate = callback;

	}

	/// <summary>
	/// Leaves the position where it is and only changes the y rotation; the duration comes from
	/// ConfigManager card data, not from the caller.
	/// </summary>
	public void FlipCard(View view, float animationDelay, CardSounds soundType, CardUIAnimationDone callback = null, bool offsetZ = true){
		
		m_initialPosition = m_transform.position;
		m_initialAngle = m_transform.rotation.eulerAngles;
		
		m_animationOffsetZ = offsetZ ?  CARD_FLIP_Z_POSITION : 0;
		
		m_finalPosition = m_transform.position;
		
		m_finalAngle = m_transform.rotation.eulerAngles;
		m_finalAngle.y = view == View.FACE ? CARD_FACE_ANGLE : CARD_BACK_ANGLE;
		
		m_finalView = view;
		m_animationDelay = animationDelay;
		m_animationTime = AppManagerBase<ConfigManager>.instance.m_cardData.m_cardFlipAnimationTime;
		m_animationTimer = 0.0f;
		
		m_isAnimating = true; 	
		m_animSounds |= soundType;
		m_animationDelegate = callback;
		
	}

	/// <summary>
	/// Spreads cards along x by index. At index 2 the offset is 2 × (140 + 100) = 480 in landscape
	/// and 2 × 140 = 280 otherwise.
	/// </summary>
	public Vector3 OffsetPlayPosition(int cardIndex, Vector3 playPosition){
		Vector3 offsetPosition = playPosition;

		offsetPosition.x += cardIndex * (CARD_WIDTH + (PanelManager.GetAspectRatio().GetOrientation() == AspectRatio.LANDSCAPE ? WAR_CARD_OFFSET_X : 0));
		return offsetPosition;
	}

	/// <summary>
	/// Reading renderer.material gives each renderer its own material instance in Unity, so those
	/// instances are destroyed here.
	/// </summary>
	public void UnloadAssets(){
		Destroy(m_facePlane.renderer.material);
		Destroy(m_reversePlane.renderer.material);
	}
	
	private void UpdateTexture(){
		
		Texture frontTexture;
		Texture backTexture;
		if(m_deck == null) return;	// no deck loaded (a scene opened on its own, as the stress test is)
		frontTexture = m_deck.GetTexture(m_cardObject.suit,m_cardObject.cardValue);
		backTexture = m_deck.GetReverseTexture();
		
		m_facePlane.renderer.material.mainTexture = frontTexture;
		m_reversePlane.renderer.material.mainTexture = backTexture;		
	}

	/// <summary>
	/// Plays at most one queued sound per call, in the order DEAL, TAKE, FLIP. The XOR clears that
	/// bit because it is known to be set. Update calls this every frame once the delay has passed,
	/// so several queued sounds play on successive frames.
	/// </summary>
	private void PlaySound(){

		if(sceneController == null) return;	// no game scene (the stress test): no card sounds
		AudioManager audio = sceneController.interfaces.audio;

		if((int)m_animSounds == 0)
			return;

		if ((((int)m_animSounds) & ((int)CardSounds.DEAL)) == ((int)CardSounds.DEAL)){
			audio.Play(AudioClipGroupName.SFX_CARD_DEAL);
			m_animSounds ^= CardSounds.DEAL;
			
		}else if((((int)m_animSounds) & ((int)CardSounds.TAKE)) == ((int)CardSounds.TAKE)){
			audio.Play(AudioClipGroupName.SFX_CARD_TAKE);
			m_animSounds ^= CardSounds.TAKE;
			
		}else if((((int)m_animSounds) & ((int)CardSounds.FLIP)) == ((int)CardSounds.FLIP)){
			audio.Play(AudioClipGroupName.SFX_CARD_FLIP);
			m_animSounds ^= CardSounds.FLIP;
		}

	}

	/// <summary>
	/// Landscape enlarges the card to 1.2 and moves it 20 down for the player and 20 up for the
	/// opponent; both layouts set their own per-war-round steps.
	/// </summary>
	private void SetupAspectRatio(AspectRatio aspect){
		
		if(aspect.GetOrientation() == AspectRatio.LANDSCAPE){
			m_transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
			m_aspectRatioYOffset = m_owner == Player.Who.PLAYER ? -20 : 20;
			m_warRoundOffsetX = 40;
			m_warRoundOffsetY = -25;
		}else{
			m_transform.localScale = new Vector3(1,1,1);
			m_aspectRatioYOffset = 0;
			m_warRoundOffsetX = 10;
			m_warRoundOffsetY = -15;
		}

	}

	/// <summary>
	/// Drives whichever animation SlideCard or FlipCard set up. Nothing moves until the timer
	/// passes the delay.
	/// </summary>
	private void Update(){

		if(m_isAnimating){
			
			m_animationTimer += Time.deltaTime;
			
			if(m_animationTimer >= m_animationDelay){

				//Play Sound
				if(m_animSounds != CardSounds.NONE)
					PlaySound();
		
				// Time since the delay ended, as a fraction of the duration. With a delay of 0.5,
				// a time of 0.25 and a timer of 0.625, this gives 0.5. Vector3.Lerp clamps it to 1
				// on later frames.
				float currentTime = m_animationTimer - m_animationDelay;
				float lerpValue = currentTime / m_animationTime;
				
				//Update Position
				Vector3 currentPosition = Vector3.Lerp(m_initialPosition, m_finalPosition, lerpValue);
				currentPosition.z += m_animationOffsetZ;
				m_transform.position = currentPosition;
				
				//Update Rotation
				Vector3 currentRotation = Vector3.Lerp(m_initialAngle, m_finalAngle, lerpValue);

				//modulo all axes to 360
				currentRotation.x = currentRotation.x % 360f;
				currentRotation.y = currentRotation.y % 360f;
				currentRotation.z = currentRotation.z % 360f;

				m_transform.rotation = Quaternion.Euler(currentRotation);

				// Snaps exactly to the end pose, so the flip's z offset is removed. m_isAnimating
				// is cleared before the callback, so the callback can start another slide or flip
				// on this card.
				if(currentTime >= m_animationTime){
					//Animation is Complete!
					m_transform.position = m_finalPosition;

					//modulo all axes to 360
					m_finalAngle.x = m_finalAngle.x % 360f;
					m_finalAngle.y = m_finalAngle.y % 360f;
					m_finalAngle.z = m_finalAngle.z % 360f;

					m_transform.rotation = Quaternion.Euler(m_finalAngle);

					m_view = m_finalView;
					m_isAnimating = false;

					if(m_animationDelegate != null){
						m_animationDelegate();
					}
				}

			}
		
		}

	}

	/// <summary>
	/// Unregisters so PanelManager stops calling SetupAspectRatio on a destroyed card.
	/// </summary>
	void OnDestroy(){

		PanelManager.instance.RemoveAspectRatioChangeMethod(SetupAspectRatio);

	}
}
