/*
 * Runs the lasso as a chain of child animators chosen by m_state. On success it plays intro, then
 * pull, then outro. Pull copies the peer's played card face onto the lasso card and steals a card
 * from the peer. Outro reveals the stolen card and has the peer draw a replacement, which slides
 * into the play position and flips. On failure only the fail animator plays. RunUpdate moves to
 * the next stage whenever the current animator's layer-0 normalized time reaches 1. The material
 * copied during pull belongs to this object and is destroyed in Cleanup.
 */
using UnityEngine;
using System;
using BellesWar;

public class LassoAnimation : WeaponAnimation {
	
	[SerializeField]
	private Transform m_intro;
	[SerializeField]
	private Transform m_pull;
	[SerializeField]
	private Transform m_outro;
	[SerializeField]
	private Transform m_fail;

	/// <summary>
	/// The card taken from the peer in the pull stage. It stays hidden until the outro shows it
	/// again.
	/// </summary>
	private Card m_ownerStealCard;
	private Card m_peerDrawCard;
	private LassoAnimationState m_state = LassoAnimationState.INTRO;
	private Material m_cardMaterial;

	private static string _prefabPath = "Prefabs/WeaponAnimations/LassoAnimation";

	public static void Play(GameObject parent, Player owner, Player peer, WeaponActionLogic actionLogic,
	                        EventHandler animStartCallback, EventHandler animDoneCallback) {
		// Loads the prefab from Resources and adds an instance under parent.
		LassoAnimation lassoAnimation = NGUITools.AddChild(parent, (GameObject)Resources.Load(_prefabPath)).GetComponent<LassoAnimation>();
		lassoAnimation.Initialize(owner, peer, actionLogic, animStartCallback, animDoneCallback);
		lassoAnimation.StartAnimation();
	}

	private void StartAnimation() {
		Transform anim = GetAnimation();
		m_animator = anim.GetComponent<Animator>();

		if(ownerPlayer.whoAmI == Player.Who.OPPONENT) {
			// An opponent-owned lasso is turned 180 degrees about z.
			transform.eulerAngles += new Vector3(0, 0, 180);
		}

		// Get play card to announce the card to the player. This is not the card we steal.
		Card playedCard = peerPlayer.GetPlayCard();
		Card.CardType cardType = playedCard.cardType;
		int cardValue = playedCard.cardValue;
		ownerPlayer.AddPrimaryActionCard(cardType, cardValue);

		m_animator.gameObject.SetActive(true);
		// Both cards start null. The OUTRO case treats a null draw card as already finished.
		m_ownerStealCard = null;
		m_peerDrawCard = null;
	}

	/// <summary>
	/// Also sets m_state to match the chosen animator. Any result other than success or failure
	/// logs an error and returns null.
	/// </summary>
	private Transform GetAnimation() {
		switch(weaponLogic.actionResult) {
		case WeaponResult.SUCCESS:
			m_state = LassoAnimationState.INTRO;
			return m_intro;
		case WeaponResult.FAILURE:
			m_state = LassoAnimationState.FAIL;
			return m_fail;
		default:
			Debug.LogError("Unsupported weapon result: " + weaponLogic.actionResult.ToString());
			return null;
		}
	}

	private void SetPullState() {
		m_state = LassoAnimationState.PULL;
		m_animator.gameObject.SetActive(false);
		m_animator = m_pull.GetComponent<Animator>();
		m_animator.gameObject.SetActive(true);

		Card playedCard = peerPlayer.GetPlayCard();
		if(playedCard != null) {
			GameObject facePlane = playedCard.cardUI.transform.Find("FacePlane").gameObject;
			if(facePlane) {
				// new Material copies the card face material, so stretching the texture 1.4 times
				// horizontally changes only the lasso card and not the played card itself.
				Material mat = new Material(facePlane.renderer.material);
				m_cardMaterial = mat;
				mat.mainTextureScale = new Vector2(1.4f, 1.0f);
				m_animator.transform.Find("BW_card").renderer.material = mat;
			} else {
				Debug.LogError("Card face plane has not been set!");
			}

		}

		// Steal a card from your opponent.
		m_ownerStealCard = ownerPlayer.StealOpponentCard(peerPlayer);
		if(m_ownerStealCard == null) {
			Debug.LogError("Lasso animation could not steal a card!");
			OnWeaponAnimDone();
			return;
		}

		// Hidden while the pull plays, then made visible again in SetOutroState.
		m_ownerStealCard.cardUI.SetVisible(false);
	}

	private void SetOutroState() {
		m_animator.gameObject.SetActive(false);
		m_state = LassoAnimationState.OUTRO;
		m_animator = m_outro.GetComponent<Animator>();
		m_animator.gameObject.SetActive(true);
		m_ownerStealCard.cardUI.SetVisible(true);

		// Draw to replace the stolen card.
		CardConfig cardConfig = Pelsatia.AppManagerBase<Pelsatia.ConfigManager>.instance.m_cardData;
		m_peerDrawCard = peerPlayer.DrawCard();
		if(m_peerDrawCard == null) {
			Debug.LogError("Lasso animation could not draw peer card!");
			OnWeaponAnimDone();
			return;
		}

		// Slides the drawn card to the peer's play position, using the play pile count as its
		// index. When the slide ends, the delegate flips the card face up.
		m_peerDrawCard.cardUI.SlideCard(peerPlayer.playPosition, peerPlayer.PileCount(Player.Pile.PLAY), cardConfig.m_cardSlideEndAngle,
		                                cardConfig.m_cardSlideInAnimationDelay, cardConfig.m_cardSlideInAnimationTime,
		                                CardUI.CardSounds.DEAL, 
		                                delegate() {
			m_peerDrawCard.cardUI.FlipCard(CardUI.View.FACE, 0f, CardUI.CardSounds.FLIP, null, true);
		}, false);
	}

	protected override void RunUpdate() {
		m_timeElapsed += Time.deltaTime;
		PlayTimerSoundRandom();

		// Each stage swaps m_animator, so this check reads the new animator's time. In OUTRO the
		// check repeats every frame until the drawn card stops animating.
		if(m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f) {
			switch(m_state) {
			case LassoAnimationState.INTRO:
				SetPullState();
				break;
			case LassoAnimationState.PULL:
				SetOutroState();
				break;
			case LassoAnimationState.OUTRO:
				if(m_peerDrawCard == null || !m_peerDrawCard.cardUI.isAnimating) {
					OnWeaponAnimDone();
				}
				break;
			case LassoAnimationState.FAIL:
				OnWeaponAnimDone();
				break;
			default:
				Debug.LogWarning("No known lasso animation state!");
				break;
			}
		}
	}

	protected override void Cleanup() {
		if(m_cardMaterial != null) {
			// The material was created with new Material, so it has to be destroyed explicitly
			// before the base unsubscribes.
			Destroy(m_cardMaterial);
			m_cardMaterial = null;
		}
		base.Cleanup();
	}
}
