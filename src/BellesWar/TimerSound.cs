/*
 * A sound played when the match clock has the given seconds left. The feature and the info are
 * set when AudioManager compiles the timer sounds of the loaded bundles.
 */
using System;
using UnityEngine;

namespace BellesWar
{
    [Serializable]
    public class TimerSound
    {
        public TimerSoundName m_name;
        public float m_timeInSecs;
        public AudioClip m_soundToPlay;

        [NonSerialized] public AudioFeature feature;
        [NonSerialized] public AudioInfo info;
    }
}
