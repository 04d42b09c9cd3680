/*
 * Drives an end-of-round confetti gun: Initialize snaps it to the start position, picks a winner
 * or loser effect from the war result and stores a completion callback. SlideGun tweens it between
 * the start and end positions, and each FireGun call plays one shot until the shot limit is
 * reached. The call after the last allowed shot stops the legacy animation, plays smoke, sets
 * isFinished and invokes the callbacks. SetAspectRatio scales the confetti particle start size to
 * the screen orientation. Initialize must run before FireGun, since it resets the shot count and
 * the result type.
 */
using System;
using UnityEngine;
using Pelsatia;

namespace BellesWar
{
    public class ConfettiGun : MonoBehaviour
    {
        [SerializeField]
        private Transform m_endPosition;
        [SerializeField]
        private Transform m_startPosition;
        [SerializeField]
        private ParticleSystem m_muzzleFlash;
        [SerializeField]
        private ParticleSystem m_emptyFire;
        [SerializeField]
        private ParticleSystem m_gunSmoke;
        [SerializeField]
        private ParticleSystem m_confettiParticlesBlue;
        [SerializeField]
        private ParticleSystem m_confettiParticlesRed;
        [SerializeField]
        private ParticleSystem m_confettiParticlesWhite;
        [SerializeField]
        private int m_maxTimesFire;

        private int m_timesFired;

        private ConfettiResultType m_resultType;

        /// <summary>
        /// Completion callbacks, invoked by every FireGun call made once the shot limit has been
        /// reached.
        /// </summary>
        private Action m_confettiFinished;

        public enum SlideDirection
        {
            IN = 0,
            OUT
        }

        public enum ConfettiResultType
        {
            WINNER,
            LOSER
        }

        private Animator m_animator;

        private bool m_finished;
        public bool isFinished
        {
            get { return m_finished; }
        }

        public void Initialize(CardDeck.Result warResult, Action onComplete)
        {
            this.transform.localPosition = m_startPosition.localPosition;
            m_timesFired = 0;
            m_resultType = warResult == CardDeck.Result.PLAYER ? ConfettiResultType.WINNER : ConfettiResultType.LOSER;

            if(onComplete != null)
            {
                // Adds to the delegate rather than replacing it, and this class never removes
                // handlers.
                m_confettiFinished += onComplete;
            }
            m_finished = false;
        }

        public void FireGun()
        {
            // Example with m_maxTimesFire = 3: a winner's calls 1 to 3 each fire confetti and call
            // 4 takes the finishing branch; a loser's call 1 fires empty and call 2 finishes.
            if(m_timesFired < m_maxTimesFire)
            {
                ++m_timesFired;

                if(m_resultType == ConfettiResultType.WINNER)
                {
                    m_muzzleFlash.Play();
                    m_confettiParticlesBlue.Play();
                    m_confettiParticlesRed.Play();
                    m_confettiParticlesWhite.Play();

                    Pelsatia.AppMonoManagerBase<AudioManager>.instance.Play(AudioClipGroupName.SFX_GUN_USE_MISC);
                }
                else
                {
                    // Forcing the counter to the limit makes the next FireGun call take the
                    // finishing branch.
                    m_timesFired = m_maxTimesFire;
                    m_emptyFire.Play();

                    Pelsatia.AppMonoManagerBase<AudioManager>.instance.Play(AudioClipGroupName.SFX_GUN_EMPTY);
                }

                this.animation.Play();
            }
            else
            {
                // Rewind resets the animation time to the start before the animation is stopped.
                this.animation.Rewind();
                this.animation.Stop();

                m_gunSmoke.Play();
                m_finished = true;

                if(m_confettiFinished != null)
                {
                    m_confettiFinished();
                }
            }
        }

        public void SetAspectRatio(Pelsatia.AspectRatio aspect)
        {
            Pelsatia.AspectRatio orientation = aspect.GetOrientation();

            switch(orientation)
            {
                // Every orientation other than LANDSCAPE uses the smaller 0.06 start size;
                // LANDSCAPE uses 0.08.
                default: 
                    {
                        m_confettiParticlesBlue.startSize = 0.06f;
                        m_confettiParticlesRed.startSize = 0.06f;
                        m_confettiParticlesWhite.startSize = 0.06f;
                        break;
                    }

                case Pelsatia.AspectRatio.LANDSCAPE:
                    {
                        m_confettiParticlesBlue.startSize = 0.08f;
                        m_confettiParticlesRed.startSize = 0.08f;
                        m_confettiParticlesWhite.startSize = 0.08f;
                        break;
                    }
            }
        }

        public void SlideGun(SlideDirection slideDirection, Action callback = null)
        {
            // IN slides toward m_endPosition and OUT back to m_startPosition, the same point
            // Initialize snaps to.
            Vector3 endPos = slideDirection == SlideDirection.IN ? m_endPosition.localPosition : 
                                                           m_startPosition.localPosition;

            Holoville.HOTween.TweenParms tweenParams = new Holoville.HOTween.TweenParms().Prop("localPosition", endPos);
            if(callback != null)
            {
                tweenParams.OnComplete((p_callbackData) =>
                {
                    callback();
                });
            }

            // Tweens the transform's localPosition over 0.4 seconds; the callback, if given, runs
            // when the tween completes.
            Holoville.HOTween.HOTween.To(transform, 0.4f, tweenParams);
        }
    }
}
