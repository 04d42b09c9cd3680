/*
 * Drives the dead-man placard, a card that peeks in for the local player and can be tapped within
 * three seconds to activate dead man. After a tap it spins and flies off; for the opponent it
 * flies in and is used at once with no tap. Tween targets come from GetTranslateTweenParameter and
 * GetScaleParameter, both keyed on m_currentAnimation. m_placardStatus gates both tapping and the
 * timeout. Tapping marks DeadManController as pending, and PlacardThrownAction is invoked when a
 * use finishes.
 */
using UnityEngine;
using Holoville.HOTween;
using System;
using BellesWar;
using Pelsatia;

public class DeadManPlacardPanelLogic : PanelLogicBase
{
    /// <summary>
    /// Seconds the player has to tap before the placard retracts.
    /// </summary>
    const float ACTIVE_TIME = 3f;
    /// <summary>
    /// Duration of the peek in and out and of the glow fade.
    /// </summary>
    const float PEEK_TIME = 0.25f;
    /// <summary>
    /// Duration of the flight to the end position and of the zoom.
    /// </summary>
    const float TRANSLATE_TIME = 0.5f;

    [SerializeField]
    private Transform m_hiddenPosition;
    [SerializeField]
    private Transform m_peekPosition;
    [SerializeField]
    private Transform m_endPosition;
    [SerializeField]
    private Transform m_opponentEndPosition;
    [SerializeField]
    private GameObject m_placardObject;
    [SerializeField]
    private GameObject m_placardContainer;
    [SerializeField]
    private UITexture m_placardGlow;

    [SerializeField]
    private GameObject m_endPlacardContainer;
    [SerializeField]
    private GameObject m_upArrowTexture;

    [SerializeField]
    private GameObject m_opponentPlacardContainer;

    /// <summary>
    /// Side the current run is for: it picks the end target, the container shown afterwards, and
    /// whether entering leads straight to use.
    /// </summary>
    private Player.Who m_activatedPlayer;
    private GameSceneController m_sceneController;
    /// <summary>
    /// NONE when hidden or timed out, ACTIVE while it can be tapped, USED once thrown.
    /// </summary>
    private PlacardStatus m_placardStatus;
    /// <summary>
    /// Countdown in seconds that advances only while the status is ACTIVE.
    /// </summary>
    private float m_timer;
    private Tweener m_glowAnimation;
    /// <summary>
    /// Invoked each time OnFinishUsePlacard runs; Uninitialize clears it.
    /// </summary>
    public Action PlacardThrownAction = null;

    /// <summary>
    /// Selects which target the two parameter builders return.
    /// </summary>
    private PlacardAnimation m_currentAnimation = PlacardAnimation.NONE;

    /// <summary>
    /// A non-null tweener here is rebuilt by Update every frame; null means there is nothing to
    /// rebuild.
    /// </summary>
    private Tweener m_scaleTweener = null;
    private Tweener m_translateTweener = null;


    public PlacardStatus placardStatus
    {
        get {
            return m_placardStatus;
        }
    }

    public override void Initialize()
    {
        m_sceneController = GameObject.Find( "SceneController" ).GetComponent<GameSceneController>();
        // Retracts the player's placard when the game result state starts.
        m_sceneController.gameResultState.RegisterStateEvent(HidePlayerPlacard, StateEventType.START);
    }

    public override void Activate( PanelActivation reason )
    {
        if( reason == PanelActivation.PUSH )
        {
            // On PUSH the placard resets to hidden, and both end containers are hidden.
            m_placardContainer.transform.localPosition = m_hiddenPosition.localPosition;
            m_opponentPlacardContainer.SetActive(false);
            m_endPlacardContainer.SetActive(false);
        }
    }

    /// <summary>
    /// Builds parameters for the current animation, reading the target's position at call time;
    /// NONE logs a warning and returns null, which Update treats as nothing to refresh.
    /// </summary>
    TweenParms GetTranslateTweenParameter()
    {
        switch(m_currentAnimation)
        {
            case PlacardAnimation.ENTERING:
                if(m_activatedPlayer == Player.Who.PLAYER)
                {
                    return new TweenParms().Prop("localPosition", m_peekPosition.localPosition).OnComplete(OnFinishTranslate);
                }
                else
                {
                    // For the opponent, reaching the peek position triggers UsePlacard at once,
                    // with no tap or timer.
                    return new TweenParms().Prop("localPosition", m_peekPosition.localPosition).OnComplete((TweenEvent x) => { 
                        m_translateTweener = null;
                        UsePlacard();
                    });
                }
            case PlacardAnimation.RETURNING:
                return new TweenParms().Prop("localPosition", m_hiddenPosition.localPosition).OnComplete(OnFinishTranslate);
            case PlacardAnimation.PLAYER_USE:
                return new TweenParms().Prop("localPosition", m_endPosition.localPosition).Ease(EaseType.Linear).OnComplete(OnFinishTranslate);
            case PlacardAnimation.OPPONENT_USE:
                return new TweenParms().Prop("localPosition", m_opponentEndPosition.localPosition).Ease(EaseType.Linear).OnComplete(OnFinishTranslate);
            default:
                Debug.LogWarning("Current translate animation is: " + m_currentAnimation.ToString());
                return null;
        }
    }

    TweenParms GetScaleParameter()
    {
        Transform targetScale = null;
        if(m_currentAnimation == PlacardAnimation.PLAYER_USE)
        {
            targetScale = m_endPlacardContainer.transform;
        }
        else if (m_currentAnimation == PlacardAnimation.OPPONENT_USE)
        {
            targetScale = m_opponentPlacardContainer.transform;
        }
        else
        {
            Debug.LogWarning("Current animation does not have scale tween parameter");
            return null;
        }

        // The target copies the resting container's scale; completion clears the scale state and
        // then runs the finish-use step.
        return new TweenParms().Prop("localScale", targetScale.localScale).Ease(EaseType.Linear).OnComplete((TweenEvent x) =>
        {
            OnFinishScale();
            OnFinishUsePlacard(null);
        });
    }

    GameObject GetTargetPlacardContainer()
    {
        // Chosen from the controller's recorded activator rather than from m_activatedPlayer.
        if(DeadManController.instance.whoActivate == Player.Who.PLAYER)
        {
            return m_placardContainer;
        }
        else
        {
            return m_opponentPlacardContainer;
        }
    }

    /// <summary>
    /// Status and click handler are set before the peek tween starts, and the timer begins at 3 s
    /// for Update to count down.
    /// </summary>
    public void InitForPlayer()
    {
        NGUITools.SetActive(m_upArrowTexture, false);
        m_activatedPlayer = Player.Who.PLAYER;
        m_placardStatus = PlacardStatus.ACTIVE;
        // Assignment replaces any earlier handler, so repeated calls do not add extra handlers.
        UIEventListener.Get( m_placardObject ).onClick = OnSelectPlacard;
        StartGlowPulsate();
        m_placardContainer.transform.localPosition = m_hiddenPosition.localPosition;
        m_currentAnimation = PlacardAnimation.ENTERING;
        m_translateTweener = HOTween.To( m_placardContainer.transform, PEEK_TIME, GetTranslateTweenParameter());
        m_timer = ACTIVE_TIME;
    }

    public void InitForOpponent()
    {
        NGUITools.SetActive(m_upArrowTexture, false);
        m_activatedPlayer = Player.Who.OPPONENT;
        // A placard still showing for the player is retracted and set to NONE first; both sides
        // then tween the same container.
        if (m_placardStatus == PlacardStatus.ACTIVE)
            HidePlayerPlacard(null);
        else
            m_placardContainer.transform.localPosition = m_hiddenPosition.localPosition;
        m_currentAnimation = PlacardAnimation.ENTERING;
        // No timer is set here, so no timeout applies on the opponent path.
        m_translateTweener = HOTween.To( m_placardContainer.transform, PEEK_TIME, GetTranslateTweenParameter());
    }

    /// <summary>
    /// The parameter is ignored and only matches the state event signature; NONE makes Update zero
    /// any running countdown.
    /// </summary>
    private void HidePlayerPlacard(Parameters p)
    {
        m_placardStatus = PlacardStatus.NONE;
        m_translateTweener = HOTween.To( m_placardContainer.transform, PEEK_TIME, new TweenParms().Prop( "localPosition", m_hiddenPosition.localPosition).OnComplete(( TweenEvent p_callbackData ) =>
        {
            m_translateTweener = null;
        } ) );
    }

    private void OnFinishTranslate()
    {
        m_translateTweener = null;
        m_currentAnimation = PlacardAnimation.NONE;
    }

    private void OnFinishScale()
    {
        m_scaleTweener = null;

        /// Only if animation is finished when setting to none
        if(m_translateTweener == null)
        {
            m_currentAnimation = PlacardAnimation.NONE;
        }
    }

    void OnSelectPlacard( GameObject sender )
    {
        // Only the first tap while ACTIVE counts: USED blocks repeats, and the controller is set
        // to pending for the next check state.
        if ( m_placardStatus == PlacardStatus.ACTIVE )
        {
            m_placardStatus = PlacardStatus.USED;
            DeadManController.instance.SetDeadManPending();
            UsePlacard();
        }
    }

    void StartGlowPulsate()
    {
        // Infinite yoyo: glow alpha fades to 0 and back, one second each way, until UsePlacard
        // kills it.
        m_glowAnimation = HOTween.To( m_placardGlow, 1f, new TweenParms()
                                                                    .Prop( "color", new Color( 1f, 1f, 1f, 0f) )
                                                                    .Ease( EaseType.Linear )
                                                                    .Loops( -1, LoopType.Yoyo ) );
    }

    void UsePlacard()
    {
        NGUITools.SetActive(m_upArrowTexture, false);

        // Must be set before the translate and scale parameters below are built.
        m_currentAnimation = (m_activatedPlayer == Player.Who.PLAYER) ? PlacardAnimation.PLAYER_USE : PlacardAnimation.OPPONENT_USE;

        GameObject.Destroy(m_placardContainer.GetComponent<DynamicUiController>());

        Transform parent = m_endPosition.parent;
        Transform opponentParent = m_opponentEndPosition.parent;
        // Reparenting keeps world position, so while the tween parameters are built the end
        // positions' localPosition is expressed in this panel's space; their parents are restored
        // at the end of this method.
        m_endPosition.parent = this.transform;
        m_opponentEndPosition.parent = this.transform;

        UIEventListener.Get( m_placardObject ).onClick = null;
        if ( m_glowAnimation != null )
        {
            m_glowAnimation.Kill();
        }
        HOTween.To(m_placardGlow, PEEK_TIME, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0)).Ease(EaseType.Linear));

        // A 0.05 s turn to 360 degrees, followed by SpinPlacard.
        HOTween.To( m_placardContainer.transform, 0.05f, new TweenParms()
                                                                .Prop( "rotation", new Vector3( 0, 0, 360 ) )
                                                                .OnComplete( (TweenEvent p_callbackData) => { SpinPlacard(p_callbackData); } ) );
        HOTween.To( m_placardContainer.transform, TRANSLATE_TIME, GetTranslateTweenParameter());

        ZoomOutAnimation();

        m_endPosition.parent = parent;
        m_opponentEndPosition.parent = opponentParent;
    }

    void SpinPlacard( TweenEvent p_callbackData )
    {
        // Four incremental 180-degree loops of 0.125 s each give two full turns in 0.5 s, matching
        // TRANSLATE_TIME.
        HOTween.To( m_placardContainer.transform, 0.125f, new TweenParms()
                                                                    .Prop( "rotation", new Vector3( 0, 0, 180 ) )
                                                                    .Loops( 4, LoopType.Incremental )
                                                                    .Ease( EaseType.Linear ) );
    }

    void OnFinishUsePlacard( TweenEvent p_callbackData )
    {
        // The glow flashes white and back (two yoyo loops of 0.25 s); then the flying placard is
        // hidden and the resting container for the side that used it is shown.
        HOTween.To( m_placardGlow, PEEK_TIME, new TweenParms()
                                                            .Prop( "color", Color.white )
                                                            .Ease( EaseType.Linear )
                                                            .Loops( 2, LoopType.Yoyo )
                                                            .OnComplete( (TweenEvent callbackData) =>   {   m_placardContainer.SetActive(false);
                                                                                                            if(m_activatedPlayer == Player.Who.PLAYER)
                                                                                                            {
                                                                                                                m_endPlacardContainer.SetActive(true);
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                m_opponentPlacardContainer.SetActive(true);
                                                                                                            }
                                                            } ) );
        // Sets USED on the opponent path too, which never goes through OnSelectPlacard.
        m_placardStatus = PlacardStatus.USED;
        if (PlacardThrownAction != null)
        {
            PlacardThrownAction();
        }

        audioManager.Play(AudioClipGroupName.SFX_IMPACT_1);
    }

    void Update()
    {
        // The countdown runs only while ACTIVE and any other status zeroes it; at 60 fps, 3 s
        // takes about 180 frames before the placard switches to RETURNING and retracts.
        if ( m_timer > 0f )
        {
            if ( placardStatus == PlacardStatus.ACTIVE )
            {
                m_timer -= Time.deltaTime;
                if ( m_timer <= 0f )
                {
                    m_placardStatus = PlacardStatus.NONE;
                    m_currentAnimation = PlacardAnimation.RETURNING;
                    HidePlayerPlacard(null);
                }
            }
            else
            {
                m_timer = 0f;
            }
        }

        if(m_scaleTweener != null)
        {
            m_scaleTweener.ResetAndChangeParms(TweenType.To, m_scaleTweener.duration - Time.deltaTime, GetScaleParameter());
        }

        if(m_translateTweener != null && GetTranslateTweenParameter() != null)
        {
            // The tween is restarted each frame with its duration cut by the frame time and a
            // freshly built target; for example, a 0.25 s peek becomes 0.234 s after a 0.016 s
            // frame.
            m_translateTweener.ResetAndChangeParms(TweenType.To, m_translateTweener.duration - Time.deltaTime, GetTranslateTweenParameter());
        }
    }

    public override void SetLayout( AspectRatio ratio )
    {
        // Snaps to place only when no translate tween is tracked; USED leaves the position alone.
        if(m_translateTweener == null)
        {
            switch ( m_placardStatus )
            {
                case PlacardStatus.NONE:
                    m_placardContainer.transform.localPosition = m_hiddenPosition.localPosition;
                    break;
                case PlacardStatus.ACTIVE:
                    m_placardContainer.transform.localPosition = m_peekPosition.localPosition;
                    break;
            }
        }
    }

    void ZoomOutAnimation()
    {
        audioManager.Play(AudioClipGroupName.SFX_WHOOSH_3);
        // Runs in parallel with the flight, over the same TRANSLATE_TIME.
        HOTween.To(m_placardContainer.transform, TRANSLATE_TIME, GetScaleParameter());
    }

    public override void Uninitialize()
    {
        // Leaves the placard unlistened and at NONE, so taps are ignored until InitForPlayer makes
        // it ACTIVE again.
        PlacardThrownAction = null;
        m_placardStatus = PlacardStatus.NONE;
    }

    private enum PlacardAnimation
    {
        NONE,
        ENTERING,
        RETURNING,
        PLAYER_USE,
        OPPONENT_USE
    }
}
