/*
 * Lists the audio bundles of one audio feature and variant (Music, Sfx or Vo; Default or
 * Elvira), one entry per target. The config for feature "A" and variant "B" is the prefab
 * "A/ABAudioConfig".
 */
using System.Collections.Generic;
using Pelsatia;
using UnityEngine;

namespace BellesWar
{
    public class AudioConfig : MonoBehaviour
    {
        public List<AppBundleInfo> m_bundles = new List<AppBundleInfo>();

        public static AppAssetInfo AssetInfo(string feature, string variant)
        {
            return new AppAssetInfo(feature, feature + variant + AudioManager.MASTER_FEATURE + "Config", AppManager.Format.PREFAB, AppManager.Variant.NONE);
        }
    }
}
