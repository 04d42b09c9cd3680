/*
 * The contents of one audio bundle: its volume and pitch, which scale every clip group's own,
 * its clip groups and its timer sounds.
 */
using System;
using System.Collections.Generic;

namespace BellesWar
{
    [Serializable]
    public class AudioInfo
    {
        public float m_volume = 1f;
        public float m_pitch = 1f;
        public List<AudioClipGroup> m_audioClipGroups = new List<AudioClipGroup>();
        public List<TimerSound> m_timerSounds = new List<TimerSound>();
    }
}
