/*
 * Describes loadable assets by feature, name, format and variant. It provides checks that such a
 * description is usable and exposes the description of the build settings asset.
 */
using UnityEngine;

namespace Pelsatia
{
    public class AppAssetInfo
    {
        public AppAssetInfo (string feature, string name, AppManager.Format format, AppManager.Variant variant)
        {
            this.feature = feature;
            this.name = name;
            this.format = format;
            this.variant = variant;
        }
        
        public string feature { get; private set; }
        public string name { get; private set; }
        public AppManager.Format format { get; private set; }
        public AppManager.Variant variant { get; private set; }
        
        public static bool Validate(AppAssetInfo info)
        {
            // Convenience overload for callers that only need the pass or fail result.
            string error;
            return Validate(info, out error);
        }

        public static bool Validate(AppAssetInfo info, out string error)
        {
            // Checks run in order, null then name then feature, and only the first failure is
            // reported; a null error means the info is valid.
            if(info == null)
            {
                error = "Info missing";
            }
            else if(string.IsNullOrEmpty(info.name))
            {
                error = "Info name missing";
            }
            else if(string.IsNullOrEmpty(info.feature))
            {
                error = "Info " + info.name + " feature missing";
            }
            else
            {
                error = null;
            }
            return error == null;
        }

        public static bool Validate(AppAssetInfo info, AppManager.Format format, out string error)
        {
            // The format is compared only after the basic checks pass, so a null info reports the
            // missing-info error rather than a format mismatch.
            if(Validate(info, out error) && info.format != format)
            {
                error = "Info " + info.name + " format != " + format;
            }
            return error == null;
        }
    }

    public class AppBuild : ScriptableObject
    {
        public string m_cdnRoot;

        public static AppAssetInfo AssetInfo()
        {
            // Same pattern as WeaponItemConfig.AssetInfo, which WeaponItemManager passes to
            // AppManager.LoadPrefabResource.
            return new AppAssetInfo(
                "App",
                "AppBuild",
                AppManager.Format.SCRIPTABLE,
                AppManager.Variant.RUNTIME);
        }
    }
}
