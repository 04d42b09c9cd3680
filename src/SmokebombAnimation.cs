/*
 * Plays the smokebomb in two stages. In DROP, the success or failure drop animator plays. After a
 * successful drop comes EXPLODE, where a smoke particle emitter is set up and animated. RunUpdate
 * dispatches on m_state. A successful drop also swaps the opponent's card, except in stress-test
 * scenes. The emitter is scaled by serialized and property-set multipliers. While it explodes, the
 * whole object spins, the emitter drifts toward x 0, particles grow and their lifetime shrinks.
 * The done callback fires once the emitter GameObject has been destroyed.
 */
using System;
using UnityEngine;

public class SmokebombAnimation : WeaponAnimation {

	private static string _prefabPath = "Prefabs/WeaponAnimations/SmokebombAnimation";

	/// <summary>
	/// Local offsets, where the player's values are the negatives of the opponent's. Both sides
	/// shift local z by -500.
	/// </summary>
	private const float m_opponentOffsetX = 40.0f;
	private const float m_opponentOffsetY = 110.0f;
	private const float m_playerOffsetX = -40.0f;
	private const float m_playerOffsetY = -110.0f;
	private const float m_zIndex = -500.0f;
	private const float m_explodeDropHideTime = 0.5f;

	[SerializeField]
	private float m_offsetMultiplier = 1.0f;
	[SerializeField]
	private float m_sizeIncreaseMultiplier = 1.0f;
	[SerializeField]
	private float m_speedMultiplier = 1.0f;

	/// <summary>
	/// Not serialized: callers set these through the properties before the explode stage, and they
	/// are applied once in SetExplodeState.
	/// </summary>
	private float m_emissionRateMultiplier = 1.0f;
	private float m_maxParticlesMultiplier = 1.0f;

	private Transform m_emitterTF;
	private GameObject m_emitterGO;
	private ParticleSystem m_emitterPS;
	private float m_explodeElapsedTime;
	private SmokebombAnimationState m_state;

	public float emissionRateMultiplier {
		get { return m_emissionRateMultiplier; }
		set { m_emissionRateMultiplier = value; }
	}

	public float maxParticlesMultiplier {
		get { return m_maxParticlesMultiplier; }
		set { m_maxParticlesMultiplier = value; }
	}

	/// <summary>
	/// Returns 0 until SetExplodeState has found the emitter.
	/// </summary>
	public override int particleCount {
		get {
			return m_emitterPS != null ? m_emitterPS.particleCount : 0;
		}
	}

	public static void Play(GameObject parent, Player owner, Player peer, WeaponActionLogic actionLogic,
	                        EventHandler animStartCallback, EventHandler animDoneCallback) {

		SmokebombAnimation smokebombAnimation = NGUITools.AddChild(
			parent, (GameObject)Resources.Load(_prefabPath)).GetComponent<SmokebombAnimation>();

		smokebombAnimation.Initialize(owner, peer, actionLogic, animStartCallback, animDoneCallback);
		smokebombAnimation.StartAnimation();
	}

	private void StartAnimation() {
		Transform anim = GetAnimation();
		m_animator = anim.GetComponent<Animator>();

		if (ownerPlayer.whoAmI == Player.Who.PLAYER) {
			// Example: for the player, localPosition gains (-40, -110, -500).
			transform.localPosition += new Vector3(m_playerOffsetX, m_playerOffsetY, m_zIndex);
		} else {
			transform.localPosition += new Vector3(m_opponentOffsetX, m_opponentOffsetY, m_zIndex);
		}

		// Announce the weapon action before the animation completes.
		Card card = peerPlayer.GetPlayCard();
		Card.CardType cardType = card.cardType;
		int cardValue = card.cardValue;
		ownerPlayer.AddSecondaryActionCard(cardType, cardValue);

		// Activates the container of the chosen animator, either SmokebombSuccess or
		// SmokebombFailure.
		m_animator.transform.parent.gameObject.SetActive(true);
	}

	private Transform GetAnimation() {
		switch(weaponLogic.actionResult) {
		case WeaponResult.SUCCESS:
			return transform.Find("SmokebombSuccess").Find("BW_SmokebombDrop_FX");
		case WeaponResult.FAILURE:
			return transform.Find("SmokebombFailure").Find("BW_SmokebombFail_FX");
		default:
			Debug.LogError("Unsupported weapon result: " + weaponLogic.actionResult.ToString());
			return null;
		}
	}

	private void SetExplodeState() {
		m_state = SmokebombAnimationState.EXPLODE;

		m_emitterTF = transform.Find("SmokeEmitter");
		m_emitterGO = m_emitterTF.gameObject;
		m_emitterPS = m_emitterTF.particleSystem;
		m_emitterPS.renderer.sortingLayerName = "Particles";
		// The emitter starts at x = 3 × offsetMultiplier, and UpdateExplode drifts it back toward
		// 0.
		m_emitterTF.localPosition = new Vector3(3.0f * m_offsetMultiplier, 0, 0);
		m_emitterPS.playbackSpeed *= m_speedMultiplier;
		m_emitterPS.emissionRate *= emissionRateMultiplier;
		// The existing maximum is scaled and floored. Example: 1000 × 0.55 = 550.0, which floors
		// to 550.
		m_emitterPS.maxParticles = Mathf.FloorToInt((float)m_emitterPS.maxParticles * maxParticlesMultiplier);
		NGUITools.SetActive(m_emitterGO, true);
	}

	protected override void RunUpdate() {
		m_timeElapsed += Time.deltaTime;
		PlayTimerSoundRandom();
		
		switch(m_state) {
		case SmokebombAnimationState.DROP:
			UpdateDrop();
			break;
		case SmokebombAnimationState.EXPLODE:
			UpdateExplode();
			break;
		default:
			Debug.Log("Unsupported smokebomb animation state in Update().");
			break;
		}
	}

	private void UpdateDrop() {
		if(m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f) {
			if(weaponLogic.actionResult == WeaponResult.SUCCESS) {
				SetExplodeState();

				// Stress-test scenes get the explosion visuals only, with no card swap.
				if (m_stressTestScene)
					return;

				// Swap the opponent's play card.
				ownerPlayer.SwapOpponentCard(peerPlayer);
			} else {
				OnWeaponAnimDone();
			}
		}
	}

	private void UpdateExplode() {
		// Handles destruction of the entire animation.
		if(!m_emitterGO) {
			OnWeaponAnimDone();
		} else {
			m_explodeElapsedTime += Time.deltaTime;

			// Hide the bomb that drops on screen.
			if(m_explodeElapsedTime >= m_explodeDropHideTime) {
				// After 0.5 s of explosion, the container holding the dropped bomb is hidden.
				m_animator.transform.parent.gameObject.SetActive(false);
			}

			// Spins the whole object at 250 degrees per second, scaled by speed.
			transform.Rotate(Vector3.forward, 250.0f * m_speedMultiplier * Time.deltaTime);

			// With both multipliers at 1, x drops from 3 to 0 in 3 s and is then held at 0 by the
			// clamp.
			float newX = m_emitterTF.localPosition.x - m_offsetMultiplier * m_speedMultiplier * Time.deltaTime;
			m_emitterTF.localPosition = new Vector3(Mathf.Clamp(newX, 0, float.MaxValue), 0, 0);

			m_emitterPS.startSize += m_sizeIncreaseMultiplier * m_speedMultiplier * Time.deltaTime;

			// Lifetime shrinks by 2.5 per second × speed and never goes below 0, so later
			// particles live shorter.
			float newLT = m_emitterPS.startLifetime - 2.5f * m_speedMultiplier * Time.deltaTime;
			m_emitterPS.startLifetime = Mathf.Clamp(newLT, 0, float.MaxValue);
		}
	}

	protected override void Cleanup() {
		base.Cleanup();
	}
}
