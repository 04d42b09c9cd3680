/*
 * A sound of a weapon animation: at m_timeInSecs into the animation, when the weapon's result
 * matches m_result, one of the clips is played at random.
 */
using System;
using UnityEngine;

namespace BellesWar
{
    [Serializable]
    public class TimerSoundRandom
    {
        public string m_label;
        public float m_timeInSecs;
        public TimerSoundResult m_result;
        public bool m_isVoiceOver;
        public AudioClip[] m_soundsToPlay;

        public AudioClip GetRandomSoundToPlay()
        {
            if (m_soundsToPlay == null || m_soundsToPlay.Length == 0)
            {
                return null;
            }

            return m_soundsToPlay[UnityEngine.Random.Range(0, m_soundsToPlay.Length)];
        }
    }
}
