/*
 * Plays the dead man's hand intro when the panel is pushed and then tells the scene state machine
 * that it finished. A single HOTween Sequence first scales the container in from double size.
 * After a one-second pause, three bullet textures turn opaque white one after another, each with a
 * gunshot sound, and then the container scales back up to double size. When that last tween
 * completes, OnFinishAnimation sends "AnimationEnd", which DeadManIntroState answers by moving to
 * the war start state.
 */
using UnityEngine;
using Holoville.HOTween;
using Pelsatia;
using BellesWar;

public class DeadManIntroPanelLogic : PanelLogicBase
{
    [SerializeField]
    private Transform m_deadMansHandContainer = null;
    private GameSceneController m_sceneController;

    [SerializeField] private UITexture m_bullet_1;
    [SerializeField] private UITexture m_bullet_2;
    [SerializeField] private UITexture m_bullet_3;

    public override void Initialize()
    {
        LoadAssetBundleTextures();
        // Requires a scene object named "SceneController" that carries a GameSceneController.
        m_sceneController = GameObject.Find("SceneController").GetComponent<GameSceneController>();
    }

    public override void Activate(PanelActivation reason)
    {
        if(reason == PanelActivation.PUSH)
        {
            // Analytics and animation run only on PUSH, so other activation reasons neither replay
            // nor recount the intro.
            AnalyticsManager.instance.AppFlowDeadMansHandPlayed();
            Sequence mySequence = new Sequence();
            float insertTimestamp = 0f;
            // From tween: the container starts at twice its current scale and shrinks back over
            // 0.25 s, with a swoosh at the start and an impact sound at the end.
            mySequence.Insert(insertTimestamp, HOTween.From(m_deadMansHandContainer, 0.25f, new TweenParms()
                .Prop("localScale", m_deadMansHandContainer.localScale*2f)
                .Ease(EaseType.Linear)
                .OnStart(PlayInSwoosh)
                .OnComplete(PlayImpact)));
            // The value AppendInterval returns is used as the insert time of the next tween, so
            // each bullet starts after the preceding pause.
            insertTimestamp = mySequence.AppendInterval(1);
            // A 0.01 s tween makes the bullet appear almost instantly, with a gunshot sound as it
            // starts.
            mySequence.Insert(insertTimestamp, HOTween.To( m_bullet_1, .01f, new TweenParms().Prop( "color", new Color( 1,1,1,1 ) ).Ease(EaseType.Linear).OnStart(PlayGunshot) ));
            insertTimestamp = mySequence.AppendInterval(.25f);
            mySequence.Insert(insertTimestamp, HOTween.To( m_bullet_2, .01f, new TweenParms().Prop( "color", new Color( 1,1,1,1 ) ).Ease(EaseType.Linear).OnStart(PlayGunshot)));
            insertTimestamp = mySequence.AppendInterval(.25f);
            mySequence.Insert(insertTimestamp, HOTween.To( m_bullet_3, .01f, new TweenParms().Prop( "color", new Color( 1,1,1,1 ) ).Ease(EaseType.Linear).OnStart(PlayGunshot)));
            insertTimestamp = mySequence.AppendInterval(.25f);
            // The target is double the scale read while the sequence is built, which is the
            // resting scale, since the From tween has not yet run.
            mySequence.Insert(insertTimestamp, HOTween.To(m_deadMansHandContainer, 0.25f, new TweenParms()
                .Prop("localScale", m_deadMansHandContainer.localScale*2f)
                .Ease(EaseType.Linear)
                .OnStart(PlayOutSwoosh)
                .OnComplete(OnFinishAnimation)));
            mySequence.Play();
        }
    }

    private void PlayGunshot()
    {
        audioManager.Play(AudioClipGroupName.SFX_GUN_USE_MISC);
    }

    private void PlayImpact()
    {
        audioManager.Play(AudioClipGroupName.SFX_IMPACT_1);
    }

    private void PlayInSwoosh()
    {
        audioManager.Play(AudioClipGroupName.SFX_WHOOSH_1);
    }

    private void PlayOutSwoosh()
    {
        audioManager.Play(AudioClipGroupName.SFX_WHOOSH_2);
    }

    private void OnFinishAnimation()
    {
        // Read by DeadManIntroState.Message, which advances to the war start state.
        m_sceneController.state.SendMessage("AnimationEnd", null);
    }
}
