/*
 * Builds bundle asset descriptors for textures. Feature "A" with variant "B" yields the bundle
 * name "ABTexture".
 */
using Pelsatia;
using UnityEngine;

namespace Pelsatia
{
    public class TextureManager
    {
        public const string FEATURE = "Texture";

        public TextureManager()
        {
        }

        public static AppAssetInfo BundleInfo(string feature, string variant)
        {
            return new AppAssetInfo(feature, feature + variant + FEATURE, AppManager.Format.BUNDLE, AppManager.Variant.TARGET_PITCH_VERSION);
        }
    }
}
