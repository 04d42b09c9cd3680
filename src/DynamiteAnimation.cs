/*
 * Plays the dynamite weapon effect as a two-state sequence driven by RunUpdate: a drop animation
 * chosen by the action's result, then an explosion only on SUCCESS. Play instantiates the prefab
 * under a parent and calls Initialize before StartAnimation, which positions the effect and picks
 * the animator. When the explosion starts, both players' top play cards are scored for the owner
 * and removed. After one second, each player draws a fresh card face up, and the effect finishes
 * once those slides end. Stress-test scenes skip all card handling.
 */
using BellesWar;
using UnityEngine;

public class DynamiteAnimation : WeaponAnimation
{
	/// <summary>
	/// Seconds the explosion runs before the follow-up card draw begins.
	/// </summary>
	private const float m_explodeDoneTime = 1.0f;

	/// <summary>
	/// Local offsets added to the spawn position: the opponent's effect moves by (+40, +110) and
	/// the player's by (-40, -110), and both also get z -500.
	/// </summary>
	private const float m_opponentOffsetX = 40.0f;
	private const float m_opponentOffsetY = 110.0f;

	private const float m_playerOffsetX = -40.0f;
	private const float m_playerOffsetY = -110.0f;

	private const float m_zIndex = -500.0f;

	private Transform m_emitterTF;
	private GameObject m_emitterGO;
	private ParticleSystem m_emitterPS;
	private ParticleSystem m_emitterPSSub1;
	private ParticleSystem m_emitterPSSub2;
	private ParticleSystem m_emitterPSSub3;
	private ParticleSystem m_emitterPSSub4;

	private float m_explodeElapsedTime;
	
	private DynamiteAnimationState m_state;
	
	/// <summary>
	/// Cards drawn after the explosion. While both are null the draw has not happened yet, and
	/// UpdateExplode uses this as its phase flag; SetExplodeState resets them.
	/// </summary>
	private Card m_ownerDrawCard;
	private Card m_peerDrawCard;
	
	private static string _prefabPath = "Prefabs/WeaponAnimations/DynamiteAnimation";
	
	/// <summary>
	/// Applied once, when the explosion starts, to every emitter's emission rate. The default of 1
	/// keeps the prefab values, and changing it later does not affect a running effect.
	/// </summary>
	private float m_emissionRateMultiplier = 1.0f;
	public float emissionRateMultiplier
	{
		get { return m_emissionRateMultiplier; }
		set { m_emissionRateMultiplier = value; }
	}

	/// <summary>
	/// Scales each emitter's maxParticles, rounded down; for example, a cap of 45 with 0.5 becomes
	/// FloorToInt(22.5) = 22.
	/// </summary>
	private float m_maxParticlesMultiplier = 1.0f;
	public float maxParticlesMultiplier
	{
		get { return m_maxParticlesMultiplier; }
		set { m_maxParticlesMultiplier = value; }
	}

	/// <summary>
	/// Sums the explosion's five systems and skips any not yet looked up, so it reads 0 until
	/// SetExplodeState runs.
	/// </summary>
	public override int particleCount
	{
		get
		{
			int result = 0;
			if (m_emitterPS != null)
			{
				result += m_emitterPS.particleCount;
			}
			if (m_emitterPSSub1 != null)
			{
				result += m_emitterPSSub1.particleCount;
			}
			if (m_emitterPSSub2 != null)
			{
				result += m_emitterPSSub2.particleCount;
			}
			if (m_emitterPSSub3 != null)
			{
				result += m_emitterPSSub3.particleCount;
			}
			if (m_emitterPSSub4 != null)
			{
				result += m_emitterPSSub4.particleCount;
			}

			return result;
		}
	}

	public static void Play(GameObject parent, Player owner, Player peer, WeaponActionLogic actionLogic, 
		System.EventHandler animStartCallback, System.EventHandler animDoneCallback)
	{
		GameObject prefab = (GameObject)Resources.Load(_prefabPath);
		GameObject go = NGUITools.AddChild(parent, prefab);
		DynamiteAnimation anim = go.GetComponent<DynamiteAnimation>();
		anim.Initialize(owner, peer, actionLogic, animStartCallback, animDoneCallback);
		anim.StartAnimation();

	}

	//assume the parents localPosition is set
	private void StartAnimation()
	{
		// GetAnimation returns a transform only for SUCCESS or FAILURE; any other result logs an
		// error and returns null.
		Transform animTF = GetAnimation();
		m_animator = animTF.GetComponent<Animator>();

		if( ownerPlayer.whoAmI == Player.Who.PLAYER )
		{
			transform.localPosition += new Vector3(m_playerOffsetX, m_playerOffsetY, m_zIndex);
		}
		else
		{
			transform.localPosition += new Vector3(m_opponentOffsetX, m_opponentOffsetY, m_zIndex);
		}

		// The opponent's current play card is recorded as the owner's secondary action card before
		// the effect is shown.
		Card peerPlayCard = peerPlayer.GetPlayCard();
		Card.CardType cardType = peerPlayCard.cardType;
		int cardValue = peerPlayCard.cardValue;
		ownerPlayer.AddSecondaryActionCard( cardType, cardValue );

		// The animation sits inside a parent specific to the result (DynamiteSuccess or
		// DynamiteFailure); activating that parent starts the drop.
		animTF.parent.gameObject.SetActive (true);
	}

	private Transform GetAnimation()
	{
		switch (weaponLogic.actionResult)
		{
		case WeaponResult.SUCCESS: return transform.Find("DynamiteSuccess").Find("BW_DynamiteDrop_FX");
		case WeaponResult.FAILURE: return transform.Find("DynamiteFailure").Find("BW_DynamiteDrop_Fail_FX");
		default:
			Debug.LogError("Unsupported weapon result: " + weaponLogic.actionResult);
			return null;
		}
	}

	private void SetExplodeState()
	{
		m_state = DynamiteAnimationState.EXPLODE;

		m_emitterTF = transform.Find("Dynamite_Explosion");
		m_emitterGO = m_emitterTF.gameObject;
		m_emitterPS = m_emitterTF.particleSystem;
		m_emitterPSSub1 = m_emitterTF.Find("CFX3 Aura").particleSystem;
		m_emitterPSSub2 = m_emitterTF.Find("explosion_smoke").particleSystem;
		m_emitterPSSub3 = m_emitterTF.Find("after_smoke").particleSystem;
		m_emitterPSSub4 = m_emitterTF.Find("scorch").particleSystem;

		m_emitterPS.renderer.sortingLayerName = "Particles";
		m_emitterPSSub1.renderer.sortingLayerName = "Particles";
		m_emitterPSSub2.renderer.sortingLayerName = "Particles";
		m_emitterPSSub3.renderer.sortingLayerName = "Particles";
		m_emitterPSSub4.renderer.sortingLayerName = "Particles";

		m_emitterPS.emissionRate *= emissionRateMultiplier;
		m_emitterPSSub1.emissionRate *= emissionRateMultiplier;
		m_emitterPSSub2.emissionRate *= emissionRateMultiplier;
		m_emitterPSSub3.emissionRate *= emissionRateMultiplier;
		m_emitterPSSub4.emissionRate *= emissionRateMultiplier;

		m_emitterPS.maxParticles = Mathf.FloorToInt(m_emitterPS.maxParticles * maxParticlesMultiplier);
		m_emitterPSSub1.maxParticles = Mathf.FloorToInt(m_emitterPSSub1.maxParticles * maxParticlesMultiplier);
		m_emitterPSSub2.maxParticles = Mathf.FloorToInt(m_emitterPSSub2.maxParticles * maxParticlesMultiplier);
		m_emitterPSSub3.maxParticles = Mathf.FloorToInt(m_emitterPSSub3.maxParticles * maxParticlesMultiplier);
		m_emitterPSSub4.maxParticles = Mathf.FloorToInt(m_emitterPSSub4.maxParticles * maxParticlesMultiplier);

		NGUITools.SetActive(m_emitterGO, true);

		// Stress-test scenes show the explosion without touching any cards.
		if (m_stressTestScene)
		{
			return;
		}

		// Take the top card of each player's play deck, score it
		// for the owner player and then discard it.
		Card ownerCard = ownerPlayer.TakeTopCard();
		if (ownerCard != null)
		{
			// Both taken cards score for the owner: each creates a points object whose callback
			// adds to the owner's score. A null top card is skipped.
			CreatePointsObject(ownerCard, ownerPlayer, ownerPlayer, 0.0f, 0.0f, GameResultIndex.MATCH_POINTS, new AnimCompleteCallBack( ownerPlayer.AddScore ));
			ownerCard.DestroyCardUI();
		}

		Card peerCard = peerPlayer.TakeTopCard();
		if (peerCard != null)
		{
			CreatePointsObject(peerCard, peerPlayer, ownerPlayer, 0.0f, 0.0f, GameResultIndex.MATCH_POINTS, new AnimCompleteCallBack( ownerPlayer.AddScore ));
			peerCard.DestroyCardUI();
		}

		m_ownerDrawCard = null;
		m_peerDrawCard = null;
	}
	
	protected override void RunUpdate()
	{
		m_timeElapsed += Time.deltaTime;

		PlayTimerSoundRandom();

		switch (m_state)
		{
		case DynamiteAnimationState.DROP: UpdateDrop(); break;
		case DynamiteAnimationState.EXPLODE: UpdateExplode(); break;
		default: Debug.Log("Unsupported dynamite animation state in Update()."); break;
		}
	}
	
	private void UpdateDrop()
	{
		// A normalizedTime of 1 or more means the drop clip on layer 0 has played through once.
		// SUCCESS then starts the explosion, while FAILURE ends the animation without one.
		if (m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			if (weaponLogic.actionResult == WeaponResult.SUCCESS)
			{
				SetExplodeState();
			}
			else
			{
				OnWeaponAnimDone();//Mission Fail Animation
			}
		}
	}

	private void UpdateExplode()
	{
		m_explodeElapsedTime += Time.deltaTime;
		// The isWeaponAnimDone guard stops the draw from repeating after the animation has
		// finished.
		if (m_explodeElapsedTime > m_explodeDoneTime && !isWeaponAnimDone)
		{
			if (m_stressTestScene)
			{
				OnWeaponAnimDone(false);
				return;
			}

			// On the first frame past one second, draws one card for each player, slides it to
			// their play position and flips it face up when the slide ends. Later frames take the
			// else branch and wait.
			if (m_ownerDrawCard == null && m_peerDrawCard == null)
			{
				CardConfig cardConfig = Pelsatia.AppManagerBase<Pelsatia.ConfigManager>.instance.m_cardData;

				m_ownerDrawCard = ownerPlayer.DrawCard();
				if (m_ownerDrawCard == null)
				{
					// If a draw fails, the animation ends at once; a failed owner draw also skips
					// the peer draw.
					Debug.LogError("Dynamite animation could not draw owner card!");
					OnWeaponAnimDone(false);
					return;
				}

				m_ownerDrawCard.cardUI.SlideCard(
					ownerPlayer.playPosition,
					ownerPlayer.PileCount(Player.Pile.PLAY), 
					cardConfig.m_cardSlideEndAngle, 
					cardConfig.m_cardSlideInAnimationDelay, 
					cardConfig.m_cardSlideInAnimationTime, 
					CardUI.CardSounds.DEAL, 
					delegate 
					{
						m_ownerDrawCard.cardUI.FlipCard(CardUI.View.FACE, 0.0f, CardUI.CardSounds.FLIP, null, true);
					}, 
					false);

				m_peerDrawCard = peerPlayer.DrawCard();
				if (m_peerDrawCard == null)
				{
					Debug.LogError("Dynamite animation could not draw peer card!");
					OnWeaponAnimDone(false);
					return;
				}

				m_peerDrawCard.cardUI.SlideCard(
					peerPlayer.playPosition,
					peerPlayer.PileCount(Player.Pile.PLAY), 
					cardConfig.m_cardSlideEndAngle, 
					cardConfig.m_cardSlideInAnimationDelay, 
					cardConfig.m_cardSlideInAnimationTime, 
					CardUI.CardSounds.DEAL, 
					delegate 
					{
						m_peerDrawCard.cardUI.FlipCard(CardUI.View.FACE, 0.0f, CardUI.CardSounds.FLIP, null, true);
					}, 
					false);
			}
			else
			{
				// Finishes only after both slides and flips have stopped.
				if (m_ownerDrawCard.cardUI.isAnimating || m_peerDrawCard.cardUI.isAnimating)
				{
					return;
				}

				OnWeaponAnimDone(false);
			}
		}
		else if( ! m_emitterGO )
		{
			OnWeaponAnimDone(true);
		}
	}

	/// <summary>
	/// Adds nothing to the base cleanup; the cached emitters and draw cards are left as they are.
	/// </summary>
	protected override void Cleanup()
	{
		base.Cleanup();
	}
}
