/*
 * Plays the knife weapon effect on an object fetched from the animation manager rather than loaded
 * from a prefab path. Play fetches the object, the base Initialize stores the players, result and
 * callbacks, and StartAnimation binds an override controller, fires the success or fail trigger
 * with its sound, and moves the object over the owner's played card. Each frame RunUpdate watches
 * the layer-0 state hash. Once the state has left idle and come back to it, the knife counts as
 * complete. When the helper's state time then exceeds 1.0, the done callback runs and the object
 * is destroyed.
 */
using UnityEngine;
using System;

public class KnifeAnimation : WeaponAnimation {
	
	/// <summary>
	/// Last layer-0 state hash seen. InitAnimator sets it to the idle hash, so the first change
	/// away from idle is recorded before any return to idle can count as completion.
	/// </summary>
	private int m_previousHash;
	private bool m_isComplete;
	private Transform m_transform;
	private AnimatorOverrideController m_override;

	public static void Play(GameObject parent, Player owner, Player peer, WeaponActionLogic actionLogic,
		EventHandler animStartCallback, EventHandler animDoneCallback) {
		GameObject animation = Pelsatia.AppManagerBase<BellesWar.AnimationManager>.instance.GetWeapon(owner.deck.deckType, SecondaryWeapon.KNIFE, true);
		KnifeAnimation knifeAnimation = animation.GetComponent<KnifeAnimation>();
		knifeAnimation.Initialize(owner, peer, actionLogic, animStartCallback, animDoneCallback);
		knifeAnimation.StartAnimation();
	}

	private void StartAnimation() {
		InitAnimator();

		// Move to position above the card played.
		m_transform.position = ownerPlayer.GetPlayCard().cardUI.transform.position;

		// Rotate the animation for the player if they are on the bottom of the screen.
		if(ownerPlayer.whoAmI == Player.Who.PLAYER) {
			// An owner at the bottom gets x rotation 0. The opponent gets 180 on x, which flips
			// the effect. The current y and z angles are kept in both cases.
			m_transform.rotation = Quaternion.Euler(0, m_transform.eulerAngles.y, m_transform.eulerAngles.z);
		} else {
			m_transform.rotation = Quaternion.Euler(180, m_transform.eulerAngles.y, m_transform.eulerAngles.z);
		}

		// Announce the weapon action before the animation completes.
		Card card = ownerPlayer.GetPlayCard();
		Card.CardType cardType = card.cardType;
		int cardValue = card.cardValue;
		ownerPlayer.AddSecondaryActionCard(cardType, cardValue);
	}

	protected override void RunUpdate() {

		// Example: the state goes idle, then success, then idle. The first change stores the
		// success hash. The next change finds a non-idle previous hash and idle as current, so it
		// marks completion. After that, m_isComplete keeps this block from running again.
		if(AnimationHelper.GetCurrentStateHash(m_animator, 0) != m_previousHash
		   	&& !m_isComplete) {

			if(m_previousHash != m_idleStateHash
			   	&& AnimationHelper.GetCurrentStateHash(m_animator, 0) == m_idleStateHash) {
				m_isComplete = true;
			} else {
				m_previousHash = AnimationHelper.GetCurrentStateHash(m_animator, 0);
			}
		}

		// Completion alone is not enough: the done callback also waits for the idle state's time
		// to pass 1.0.
		if(m_isComplete
		   	&& AnimationHelper.GetCurrentStateTime(m_animator, 0) > 1.0f) {
			OnWeaponAnimDone();
		}
	}

	protected override void Cleanup() {
		base.Cleanup();
		// Clearing the reference makes the next InitAnimator look the Animator up again with
		// GetComponentInChildren.
		m_animator = null;
	}

	private void InitAnimator() {
		// Resetting completion here, together with resetting the previous hash at the end, lets
		// the same object start a fresh run.
		m_isComplete = false;
		m_transform = transform;

		// Get animator.
		if(m_animator == null) {
			m_animator = GetComponentInChildren<Animator>();
			if(m_animator == null) {
				Debug.LogError("No animator on object!");
			}
		}
		// The object is deactivated while the controller is swapped and reactivated afterwards, so
		// the animator restarts with the bound override before the trigger is set.
		m_animator.gameObject.SetActive(false);
		m_override = Pelsatia.AppManagerBase<BellesWar.AnimationManager>.instance.BindAnimationOverride(ownerPlayer.deck.deckType, SecondaryWeapon.KNIFE);
		m_animator.runtimeAnimatorController = m_override;
		m_animator.gameObject.SetActive(true);

		if(weaponLogic.actionResult == WeaponResult.SUCCESS) {
			m_animator.SetTrigger(m_successTriggerHash);
			if(ownerPlayer.whoAmI == Player.Who.PLAYER) {
				Pelsatia.AppMonoManagerBase<BellesWar.AudioManager>.instance.Play(BellesWar.AudioClipGroupName.SFX_KNIFE_SUCCESS);
			} else {
				Pelsatia.AppMonoManagerBase<BellesWar.AudioManager>.instance.Play(BellesWar.AudioClipGroupName.SFX_KNIFE_SUCCESS, ownerPlayer.deck.deckType);
			}
		} else {
			m_animator.SetTrigger(m_failTriggerHash);
			if(ownerPlayer.whoAmI == Player.Who.PLAYER) {
				Pelsatia.AppMonoManagerBase<BellesWar.AudioManager>.instance.Play(BellesWar.AudioClipGroupName.SFX_KNIFE_FAIL);
			} else {
				Pelsatia.AppMonoManagerBase<BellesWar.AudioManager>.instance.Play(BellesWar.AudioClipGroupName.SFX_KNIFE_FAIL, ownerPlayer.deck.deckType);
			}
		}
		m_previousHash = m_idleStateHash;
	}
}
