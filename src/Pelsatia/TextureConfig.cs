/*
 * Lists the texture bundles of one panel texture variant (feature "Panel", variant Embedded,
 * Default, Elvira or Holiday), one entry per target and pitch. The config for feature "A" and
 * variant "B" is the prefab "A/ABTextureConfig".
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pelsatia
{
    public class TextureConfig : MonoBehaviour
    {
        public List<AppBundleInfo> m_bundles = new List<AppBundleInfo>();

        public static AppAssetInfo AssetInfo(string feature, string variant)
        {
            return new AppAssetInfo(feature, feature + variant + "TextureConfig", AppManager.Format.PREFAB, AppManager.Variant.NONE);
        }
    }
}
