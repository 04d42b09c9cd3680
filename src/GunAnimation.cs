using UnityEngine;
using System;
using Pelsatia;
using BellesWar;

public class GunAnimation : WeaponAnimation
{
	private int m_ownerCardScore;
	private int m_peerCardScore;

	private int m_previousHash;
	private bool m_isComplete;

	private Card m_drawCard;

	private Transform m_transform;
	private AnimatorOverrideController m_override;

	public static void Play(GameObject parent, Player owner, Player peer, WeaponActionLogic actionLogic, 
		EventHandler animStartCallback, EventHandler animDoneCallback)
	{
		GameObject go = Pelsatia.AppManagerBase<BellesWar.AnimationManager>.instance.GetWeapon(owner.deck.deckType, PrimaryWeapon.GUN, true);

		GunAnimation anim = go.GetComponent<GunAnimation>();
		anim.Initialize(owner, peer, actionLogic, animStartCallback, animDoneCallback);
		anim.StartAnimation();

	}

	//assume the parents localPosition is set
	private void StartAnimation()
	{
		InitAnimator();

		if (weaponLogic.actionResult == WeaponResult.SUCCESS)
		{
			m_transform.position = peerPlayer.GetPlayCard().cardUI.transform.position - Vector3.forward * 10.0f;
		}
		else
		{
			m_transform.position = Vector3.zero;
			m_transform.Translate(-250.0f, peerPlayer.GetPlayCard().cardUI.transform.position.y, 0);
		}

		if ( ownerPlayer.whoAmI != Player.Who.PLAYER )
		{
			m_transform.Rotate(0, 0, 180);
		}

		Card peerPlayCard = peerPlayer.GetPlayCard();
		Card.CardType cardType = peerPlayCard.cardType;
		int cardValue = peerPlayCard.cardValue;
		ownerPlayer.AddPrimaryActionCard( cardType, cardValue );

		if (ownerPlayer.whoAmI == Player.Who.PLAYER && cardType == Card.CardType.ACE) 
		{
			ProfileManager.instance.IncrementInt( ProfileEnum.ACES_SHOT );
			ProfileManager.instance.Save();
		}

		m_drawCard = null;
	}

	protected override void RunUpdate()
	{
		// Update animation state by comparing current state hash
		// to previous.  Must be careful about sneaky idle state.
		if (AnimationHelper.GetCurrentStateHash(m_animator, 0) != m_previousHash && !m_isComplete)
		{
			// If the previous animator state was not the idle state 
			// and the the current animator state is the idle state 
			// we can set the animation state as complete.

			if (m_previousHash != m_idleStateHash 
				&& AnimationHelper.GetCurrentStateHash(m_animator, 0) == m_idleStateHash)
			{
				m_isComplete = true;
			}
			else
			{
				m_previousHash = AnimationHelper.GetCurrentStateHash(m_animator, 0);
			}
		}

		if (m_isComplete && AnimationHelper.GetCurrentStateTime(m_animator, 0) > 1.0f)
		{
			// If the gun animation was successful, take the top card on the peer's play deck 
			// and place it on the owner's take pile.
			if (weaponLogic.actionResult == WeaponResult.SUCCESS)
			{
				if (m_drawCard == null)
				{
					CardConfig cardConfig = Pelsatia.AppManagerBase<Pelsatia.ConfigManager>.instance.m_cardData;

					Card drawCard = peerPlayer.TakeTopCard();
					CreatePointsObject(drawCard, peerPlayer, ownerPlayer, 0, 0, GameResultIndex.MATCH_POINTS, new AnimCompleteCallBack( ownerPlayer.AddScore ));

					drawCard.cardUI.SlideCard(
						ownerPlayer.takePosition,
						ownerPlayer.PileCount(Player.Pile.TAKE), 
						cardConfig.m_cardSlideStartAngle,
						cardConfig.m_cardSlideOutAnimationDelay, 
						cardConfig.m_cardSlideOutAnimationTime, 
						CardUI.CardSounds.TAKE, 
						null, 
						false);


					// Draw a card from the top of the deck.
					m_drawCard = peerPlayer.DrawCard();
					if (m_drawCard == null)
					{
						Debug.LogError("Gun animation could not draw a card!");
						OnWeaponAnimDone();//Mission Pass Animation
						return;
					}

					m_drawCard.cardUI.SlideCard(
						peerPlayer.playPosition,
						peerPlayer.PileCount(Player.Pile.PLAY), 
						cardConfig.m_cardSlideEndAngle, 
						cardConfig.m_cardSlideInAnimationDelay, 
						cardConfig.m_cardSlideInAnimationTime, 
						CardUI.CardSounds.DEAL,
						delegate 
						{
							m_drawCard.cardUI.FlipCard(CardUI.View.FACE, 0.0f, CardUI.CardSounds.FLIP, null, true);
						}, 
						false);
					return;
				}
				else // Wait for draw card animation to complete
				{
					if (m_drawCard.cardUI.isAnimating)
					{
						return;
					}
				}
			}

			OnWeaponAnimDone();//Mission complete (Pass or Fail) 
		}
	}

	private void InitAnimator()
	{
		m_isComplete = false;
		m_transform = transform;

		if (m_animator == null)
		{
			m_animator = GetComponentInChildren<Animator>();
			if (m_animator == null)
			{
				Debug.LogError("No animator on object!");
			}
		}

		// Hide animator until override controller is bound
		m_animator.gameObject.SetActive(false);

		m_override = Pelsatia.AppManagerBase<BellesWar.AnimationManager>.instance.BindAnimationOverride(ownerPlayer.deck.deckType, PrimaryWeapon.GUN);
		m_animator.runtimeAnimatorController = m_override;

		// Show animator once override controller is bound
		m_animator.gameObject.SetActive(true);

		// Set trigger parameter
		if (weaponLogic.actionResult == WeaponResult.SUCCESS)
		{
			m_animator.SetTrigger(m_successTriggerHash);

			if (ownerPlayer.whoAmI == Player.Who.PLAYER)
			{
				Pelsatia.AppMonoManagerBase<BellesWar.AudioManager>.instance.Play(BellesWar.AudioClipGroupName.SFX_GUN_SUCCESS);
			}
			else
			{
				Pelsatia.AppMonoManagerBase<BellesWar.AudioManager>.instance.Play(BellesWar.AudioClipGroupName.SFX_GUN_SUCCESS, ownerPlayer.deck.deckType);
			}
		}
		else
		{
			m_animator.SetTrigger(m_failTriggerHash);

			if (ownerPlayer.whoAmI == Player.Who.PLAYER)
			{
				Pelsatia.AppMonoManagerBase<BellesWar.AudioManager>.instance.Play(BellesWar.AudioClipGroupName.SFX_GUN_FAIL);
			}
			else
			{
				Pelsatia.AppMonoManagerBase<BellesWar.AudioManager>.instance.Play(BellesWar.AudioClipGroupName.SFX_GUN_FAIL, ownerPlayer.deck.deckType);
			}
		}

		m_previousHash = m_idleStateHash;
	}

	protected override void Cleanup()
	{
		base.Cleanup();

		m_drawCard = null;
	}
}
