/*
 * How a clip group plays: volume and pitch (scaled by its bundle's), fades for music, looping
 * and polyphony.
 */
using System;

namespace BellesWar
{
    [Serializable]
    public class AudioClipGroupOptions
    {
        public float m_volume = 1f;
        public float m_pitch = 1f;
        public float m_fadeInTime;
        public float m_fadeOutTime;
        public AudioClipLoopType m_loopType;
        public AudioClipPolyphonyType m_polyphonyType;
    }
}
