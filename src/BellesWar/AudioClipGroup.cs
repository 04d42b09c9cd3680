/*
 * A named group of clips of which one is played, picked by weight (or evenly when the weights
 * don't match the clips), with the group's playing options. The feature and the info are set
 * when AudioManager compiles the groups of the loaded bundles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BellesWar
{
    [Serializable]
    public class AudioClipGroup
    {
        public AudioClipGroupName m_groupName;
        public AudioClipGroupOptions m_options = new AudioClipGroupOptions();
        public List<AudioClip> m_audioClips = new List<AudioClip>();
        public List<float> m_weights = new List<float>();

        [NonSerialized] public AudioFeature feature;
        [NonSerialized] public AudioInfo info;
    }
}
