/*
 * Base class for the weapon effects. Each subclass's static Play creates or fetches the object,
 * calls Initialize, then runs its own start method. Initialize hashes the trigger and state names,
 * stores the players, result and done callback, picks the audio output, runs the start callback,
 * and in single-player games subscribes to pause and resume. Update calls RunUpdate only while the
 * game is unpaused, or always in a stress test. Subclasses call OnWeaponAnimDone, which raises the
 * done callback once and destroys the object, and OnDestroy then runs Cleanup.
 */
using System;
using BellesWar;
using UnityEngine;

public abstract class WeaponAnimation : MonoBehaviour {

	public const string ANIM_PATH = "Prefabs/WeaponAnimations/WeaponAnimator";
	public const string ANIM_PATH_BLENDED = "Prefabs/WeaponAnimations/WeaponAnimatorBlended";
	public const string SUCCESS_TRIGGER = "WeaponAnimation.Success";
	public const string FAIL_TRIGGER = "WeaponAnimation.Fail";
	public const string IDLE_STATE = "WeaponAnimation.Idle";

	[SerializeField]
	protected TimerSoundRandom[] m_timerSounds;

	/// <summary>
	/// -1 marks a hash not computed yet. Initialize fills each one on the first call.
	/// </summary>
	protected int m_successTriggerHash = -1;
	protected int m_failTriggerHash = -1;
	protected int m_idleStateHash = -1;

	protected Animator m_animator;
	protected AudioManager m_audioManager;
	protected float m_timeElapsed;
	/// <summary>
	/// Parallel to m_timerSounds, flagging the sounds already played. It is sized in Initialize.
	/// </summary>
	protected bool[] m_timerSoundsPlayed;

	private AudioSource m_audioSource;
	private bool m_isWeaponAnimDone;
	private Player m_owner;
	private Player m_peer;

	/// <summary>
	/// Static, so it affects every instance. When set, audio goes to the SceneController
	/// AudioSource and pause checks are skipped.
	/// </summary>
	public static bool m_stressTestScene = false;

	public Player.Who weaponOwner {
		// Falls back to PLAYER when no owner has been set.
		get { return m_owner != null ? m_owner.whoAmI : Player.Who.PLAYER; }
	}

	public WeaponActionLogic weaponLogic { get; private set; }

	public virtual int particleCount {
		// -1 means the subclass reports no particle count. SmokebombAnimation overrides this.
		get { return -1; }
	}

	protected bool isWeaponAnimDone {
		get { return m_isWeaponAnimDone; }
	}

	protected Player ownerPlayer {
		get { return m_owner; }
	}

	protected Player peerPlayer {
		get { return m_peer; }
	}

	private EventHandler weaponAnimDone;
	
	protected static Action<bool> BroadcastStartAnimation;
	
	/// <summary>
	/// Handlers are added to a static delegate shared by all weapon animations.
	/// </summary>
	public static void RegisterStartAnimation(Action<bool> action) {
		BroadcastStartAnimation += action;
	}

	protected void Initialize(Player owner, Player peer, WeaponActionLogic actionLogic,
	                          EventHandler animStartCallback, EventHandler animDoneCallback) {
		if(m_successTriggerHash == -1) {
			m_successTriggerHash = Animator.StringToHash(SUCCESS_TRIGGER);
		}

		if(m_failTriggerHash == -1) {
			m_failTriggerHash = Animator.StringToHash(FAIL_TRIGGER);
		}

		if(m_idleStateHash == -1) {
			m_idleStateHash = Animator.StringToHash(IDLE_STATE);
		}

		m_owner = owner;
		m_peer = peer;
		weaponLogic = actionLogic;
		weaponAnimDone = animDoneCallback;
		if (m_stressTestScene) {
			m_audioSource = GameObject.Find("SceneController").GetComponent<AudioSource>();
		} else {
			m_audioManager = Pelsatia.AppMonoManagerBase<GlobalManager>.instance.GetAudioManager();
		}
		m_timerSoundsPlayed = new bool[m_timerSounds.Length];

		if(animStartCallback != null) {
			// Runs synchronously inside Initialize, before the subclass's start method positions
			// or starts anything.
			animStartCallback(this, EventArgs.Empty);
		}

		// Subscribes only in single-player games. Cleanup uses the same condition to unsubscribe.
		if (!m_stressTestScene && !GameSceneController.gameSceneInstance.interfaces.core.opponent.isMultiplayer) {
			GameSceneController.gameSceneInstance.BroadcastPauseGame += TogglePause;
			GameSceneController.gameSceneInstance.BroadcastResumeGame += TogglePause;
		}
	}

	/// <summary>
	/// Handles both pause and resume. It reads the pause flag at call time instead of taking a
	/// parameter.
	/// </summary>
	private void TogglePause(){

		if (!GameSceneController.gameSceneInstance.interfaces.core.opponent.isMultiplayer) {
			if (!GameSceneController.gameSceneInstance.state.isPaused) {
				m_animator.gameObject.SetActive (false);
			} else {
				m_animator.gameObject.SetActive (true);
			}
		}
	}

	private void Update() {
		if(m_stressTestScene || !GameSceneController.gameSceneInstance.state.isPaused) {
			RunUpdate();
		}
	}

	protected virtual void RunUpdate() {}

	protected void OnWeaponAnimDone() {
		OnWeaponAnimDone(true);
	}

	/// <summary>
	/// Passing false raises the done callback without destroying the object. A later call can
	/// destroy it without raising the callback again.
	/// </summary>
	protected void OnWeaponAnimDone(bool isReadyToDestroy) {
		if(!m_isWeaponAnimDone) {
			if(weaponAnimDone != null) {
				weaponAnimDone(this, EventArgs.Empty);
			}

			m_isWeaponAnimDone = true;
		}

		if(isReadyToDestroy) {
			// Destroying the object triggers OnDestroy, which runs Cleanup.
			NGUITools.Destroy(gameObject);
		}
	}

	protected void CreatePointsObject(Card card, Player from, Player to, float enableTime,
	                                  float soundPitch, GameResultIndex resultIndex,
	                                  AnimCompleteCallBack callback) {
		if(GameSceneController.gameSceneInstance != null) {
			PointsManager pointsManager = GameSceneController.gameSceneInstance.pointsManager;

			// With NONE the card's own score is used, otherwise the points for the event.
			int eventPoints = resultIndex == GameResultIndex.NONE ? card.GetScore() : pointsManager.GetEventPoints(resultIndex);

			Vector3 position = card.cardUI.transform.position;
			// Points appear 50 units left of the card for the player, or right of it for the
			// opponent.
			position.x += (from.whoAmI == Player.Who.PLAYER ? -50f : 50f);

			GameObject obj = pointsManager.CreatePoints(eventPoints, position, callback, resultIndex);
			Points points = obj.GetComponent<Points>();
			CardConfig cardConfig = Pelsatia.AppManagerBase<Pelsatia.ConfigManager>.instance.m_cardData;
			points.EnableUI(enableTime);
			points.soundPitch = soundPitch;
			points.AnimatePoints(position, to.pointsFinalPosition, cardConfig.m_pointsHandAnimDelay);
		}
	}

	protected TimerSoundResult GetTimerSoundResult() {
		switch(weaponLogic.actionResult) {
		case WeaponResult.SUCCESS:
			return TimerSoundResult.SUCCESS;
		case WeaponResult.FAILURE:
			return TimerSoundResult.FAILURE;
		case WeaponResult.NONE:
			return TimerSoundResult.NONE;
		default:
			Debug.LogError("Unsupported weapon result.");
			return TimerSoundResult.NONE;
		}
	}

	public void PlayTimerSoundRandom() {
		if(m_timerSounds.Length != m_timerSoundsPlayed.Length) {
			Debug.LogError("Array lengths do not match.");
			return;
		}

		for(int i = 0; i < m_timerSounds.Length; i++) {
			// Example: a SUCCESS sound set at 1.5 s plays on the first frame where elapsed time is
			// at least 1.5 and the result is success. Sounds marked NONE never play, and sounds
			// that don't match stay unflagged and are checked again each frame.
			if(!m_timerSoundsPlayed[i]
			   && m_timerSounds[i].m_timeInSecs <= m_timeElapsed
			   && m_timerSounds[i].m_result != TimerSoundResult.NONE) {
				if(m_timerSounds[i].m_result == GetTimerSoundResult()
				   || m_timerSounds[i].m_result == TimerSoundResult.ANY) {
					AudioClip clipToPlay = m_timerSounds[i].GetRandomSoundToPlay();
					if(clipToPlay) {
						if (m_stressTestScene) {
							m_audioSource.PlayOneShot(clipToPlay);
						} else {
							m_audioManager.PlaySound(clipToPlay, -1f, -1f, m_timerSounds[i].m_isVoiceOver, AudioClipPolyphonyType.DEFAULT);
						}
					} else {
						Debug.LogError(string.Format("Missing audio clip for {0}.", m_timerSounds[i].m_label));
					}
					// Flagged even when the clip is missing, so the error is logged only once.
					m_timerSoundsPlayed[i] = true;
				}
			}
		}
	}

	protected virtual void Cleanup() {
		if (!m_stressTestScene && !GameSceneController.gameSceneInstance.interfaces.core.opponent.isMultiplayer) {
			GameSceneController.gameSceneInstance.BroadcastPauseGame -= TogglePause;
			GameSceneController.gameSceneInstance.BroadcastResumeGame -= TogglePause;
		}
	}

	private void OnDestroy() {
		Cleanup();
	}
}
