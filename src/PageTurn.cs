/*
 * Animates one page of a flip. A tweened animationPct field scrubs an Animator clip, while two
 * more tweens shrink and slide the page, and the page's z depth is swapped so the turning page
 * draws in front. On completion the page fires its complete callback, returns to its resting depth
 * and runs the caller's callback.
 */
using UnityEngine;
using System;
using Holoville.HOTween;

public class PageTurn : MonoBehaviour
{
    private const float ANIMATION_TIME = 0.4f;
    private const float FRONT_Z = 2f;
    private const float SPACING = 0.2f;

    public delegate void PageTurnStartDelegate(FlipDirection flipDirection);
    public delegate void PageTurnCompleteDelegate(FlipDirection flipDirection);

    public PageTurnStartDelegate PageTurnStartCallback = null;
    public PageTurnCompleteDelegate PageTurnCompleteCallback = null;

    public int pageIndex;
    public GameObject pageObject;

    public float animationPct;

    private FlipDirection m_flipDirection;

    private Animator m_pageTurnAnimator;

    void Awake()
    {
        m_pageTurnAnimator = GetComponent<Animator>();

        // Orthographic sorting orders transparent objects by depth along the camera axis, so the z
        // offsets set below decide which page draws on top.
        Camera.main.transparencySortMode = TransparencySortMode.Orthographic;
    }

    private void HandleAnimationUpdate()
    {
        AnimatorStateInfo animatorStateInfo = m_pageTurnAnimator.GetCurrentAnimatorStateInfo(0);
		float pctTime = animatorStateInfo.length * animationPct;
		float curTime = animatorStateInfo.length * animatorStateInfo.normalizedTime;
		// Steps the animator by the gap between target and current clip time; e.g. a 1 s clip at
		// normalizedTime 0.2 with animationPct 0.5 advances by 0.3 s.
		m_pageTurnAnimator.Update(pctTime - curTime);
    }

    public void InitPosition()
    {
        BackwardPosition();
    }

    private void ForwardPosition()
    {
        Vector3 pos = transform.localPosition;
        // e.g. pageIndex 3 sits at z = -2.6 here and at 0.6 in BackwardPosition, so each page
        // keeps its own depth.
        pos.z = -FRONT_Z - pageIndex * SPACING;
        transform.localPosition = pos;
    }

    private void BackwardPosition()
    {
        Vector3 pos = transform.localPosition;
        pos.z = pageIndex * SPACING;
        transform.localPosition = pos;
    }

    public void AnimatePage(FlipDirection direction, float delay, Action callback)
    {
        m_flipDirection = direction;

        float pct = (direction == FlipDirection.FORWARD) ? 1f : 0f;

        // Snaps the clip to the opposite end before tweening, so a forward turn always runs from 0
        // to 1 and a backward one from 1 to 0.
        animationPct = 1f - pct;
        HandleAnimationUpdate();

        TweenParms parm = new TweenParms();

        // HOTween sets this field by name, so animationPct must stay public under that name.
        parm.Prop("animationPct", pct);
        parm.Delay(delay);
        parm.Ease(EaseType.EaseInSine);
        parm.OnUpdate(HandleAnimationUpdate);
        parm.OnStart(() =>
        {
            // Both page-turn callbacks are invoked without a null check, so they must be assigned
            // before AnimatePage.
            PageTurnStartCallback(m_flipDirection);
        });
        parm.OnComplete(() =>
        {
            PageTurnCompleteCallback(m_flipDirection);

            BackwardPosition();

            if (callback != null)
            {
                callback();
            }
        });

        HOTween.To(this, ANIMATION_TIME, parm);

        TweenParms parm1 = new TweenParms();

        float xScale = (direction == FlipDirection.FORWARD) ? 0.9f : 1f;
        parm1.Prop("localScale", new Vector3(xScale, transform.localScale.y, transform.localScale.z));

        parm1.Delay(delay);
        parm1.Ease(EaseType.EaseInSine);

        HOTween.To(transform, ANIMATION_TIME, parm1);

        TweenParms parm2 = new TweenParms();

        float xPosition = (direction == FlipDirection.FORWARD) ? -0.48f : 0f;
        parm2.Prop("localPosition", new Vector3(xPosition, transform.localPosition.y, transform.localPosition.z));

        parm2.Delay(delay);
        parm2.Ease(EaseType.EaseInSine);

        HOTween.To(transform, ANIMATION_TIME, parm2);

        // If someone is watching the animation, better make sure we don't show the reverse side of the card.
        ForwardPosition();
    }
}
