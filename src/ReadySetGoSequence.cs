/*
 * Builds a HOTween Sequence in Start that shows the "ready", "set" and "go" objects in turn, with
 * voice and whoosh sounds. Each word scales in from a smaller size. Ready then flies off to the
 * left and set to the right, while go expands to cover the screen. Each is then reset and hidden.
 * At the end the sequence marks itself complete and raises SequenceComplete. Play clears
 * isComplete and plays the sequence built in Start, and Pause pauses it.
 */
using UnityEngine;
using Holoville.HOTween;
using Pelsatia;
using BellesWar;

public class ReadySetGoSequence : MonoBehaviour
{
    public System.Action SequenceComplete;
    public GameObject ready;
    public GameObject set;
    public GameObject go;

    public bool isComplete { get; private set; }

	private Sequence m_animationSequence;

    void Start()
    {
        // Reused below to hold the sequence length returned by the last Append.
        float goldRatio = 0;
        // Sideways distance, in local units, that ready and set travel as they leave.
        float R = 1200f;
        var animTime = 0.25f;
        var readyTime = 0.45f;
        var goTime = 0.4f;
        // Go grows to this scale so it covers the background before it is hidden.
        var bgCoverScale = Vector3.one * 2000f;

        m_animationSequence = new Sequence();

        m_animationSequence.AppendCallback(() => 
            { AppMonoManagerBase<AudioManager>.instance.Play(AudioClipGroupName.VO_READY); }
        );

        m_animationSequence.AppendCallback(() => 
            { 
                ready.gameObject.SetActive(true); 
            }
        );

        // From tweens from 0.2 times the current scale back up to the scale captured here at build
        // time.
        m_animationSequence.Append(HOTween.From(ready.transform, readyTime, new TweenParms()
             .Prop("localScale", ready.transform.localScale * 0.2f)
             .Ease(EaseType.EaseInQuad)
        ));

        m_animationSequence.AppendCallback(() => 
            { AppMonoManagerBase<AudioManager>.instance.Play(AudioClipGroupName.SFX_WHOOSH_2); }
        );

        // OnComplete passes ready as an extra parameter, which SetInactive(TweenEvent) reads back
        // from parms.
        m_animationSequence.Append(HOTween.To(ready.transform, animTime, new TweenParms()
            .Prop("localPosition", -Vector3.right * R)
            .Prop("localScale", ready.transform.localScale * 0.75f)
            .Ease(EaseType.EaseInQuint)
            .OnComplete(SetInactive, ready)
        ));

        m_animationSequence.AppendCallback(() => 
            { AppMonoManagerBase<AudioManager>.instance.Play(AudioClipGroupName.VO_SET); }
        );

        m_animationSequence.AppendCallback(() => 
            { 
                set.gameObject.SetActive(true); 
            }
        );

        m_animationSequence.Append(HOTween.From(set.transform, readyTime, new TweenParms()
             .Prop("localScale", set.transform.localScale * 0.2f)
             .Ease(EaseType.EaseInQuad)
        ));

        m_animationSequence.AppendCallback(() => 
            { AppMonoManagerBase<AudioManager>.instance.Play(AudioClipGroupName.SFX_WHOOSH_2); }
        );

        m_animationSequence.Append(HOTween.To(set.transform, animTime, new TweenParms()
            .Prop("localPosition", Vector3.right * R)
            .Prop("localScale", set.transform.localScale * 0.75f)
            .Ease(EaseType.EaseInQuint)
            .OnComplete(SetInactive, set)
        ));

        // A 0.2 second gap between set leaving and go appearing.
        m_animationSequence.AppendInterval(0.2f);

        m_animationSequence.AppendCallback(() => 
            { AppMonoManagerBase<AudioManager>.instance.Play(AudioClipGroupName.VO_GO); }
        );

        m_animationSequence.AppendCallback(() => 
            { 
                go.gameObject.SetActive(true); 
            }
        );

        m_animationSequence.Append(HOTween.From(go.transform, goTime, new TweenParms()
            .Prop("localScale", go.transform.localScale * 0.35f)
            .Ease(EaseType.EaseInQuint)
        ));

        m_animationSequence.AppendCallback(() => 
            { 
                AppMonoManagerBase<AudioManager>.instance.Play(AudioClipGroupName.SFX_WHOOSH_2); 
            }
        );

        goldRatio = m_animationSequence.Append(HOTween.To(go.transform, 0.3f, new TweenParms()
            .Prop("localScale", bgCoverScale)
            .Ease(EaseType.EaseInExpo)
        ));

        // Go is hidden 0.05 seconds before the expand tween ends, so it never lingers at full
        // cover size.
        m_animationSequence.InsertCallback(goldRatio - 0.05f, () => 
        { 
            SetInactive(go);
        });

        // isComplete is set before the event is raised, so handlers already see it as true.
        m_animationSequence.AppendCallback(() => 
            {
                isComplete = true;
                SequenceComplete();
            }
        );
    }

    /// <summary>
    /// Adapter for HOTween's OnComplete: the extra argument arrives as the first element of an
    /// object array in tEvent.parms.
    /// </summary>
    private void SetInactive(TweenEvent tEvent)
    {
        var gObj = ((object[])tEvent.parms)[0] as GameObject;
        SetInactive(gObj);
    }

    /// <summary>
    /// Moves the object back to its local origin at scale 500 and hides it, so it waits there for a
    /// later Play.
    /// </summary>
    private void SetInactive(GameObject gObj)
    {
        gObj.transform.localPosition = Vector3.zero;
        gObj.transform.localScale = Vector3.one * 500f;
        gObj.SetActive(false);
    }

    public void Play()
    {
        isComplete = false;
        m_animationSequence.Play();
    }

    public void Pause()
    {
        m_animationSequence.Pause();    
    }
}
