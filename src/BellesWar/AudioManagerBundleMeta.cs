/*
 * AudioManager's record of one audio bundle: which feature and variant it is, its config, the
 * loaded bundle and the bundle's main component.
 */
using UnityEngine;

namespace BellesWar
{
    public class AudioManagerBundleMeta
    {
        public string m_feature;
        public string m_variant;
        public AudioConfig m_config;
        public AssetBundle m_bundle;
        public AudioBundleMain m_main;
    }
}
