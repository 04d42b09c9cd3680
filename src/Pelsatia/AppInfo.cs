/*
 * The app's release information: its revision (0 for a local build), the base address of the
 * studio's web service, and the update address of each platform's store.
 */
using System;
using UnityEngine;

namespace Pelsatia
{
    public class AppInfo : ScriptableObject
    {
        [Serializable]
        public class PlatformInfo
        {
            public AppManager.Platform m_platform;
            public string m_updateUrl;
        }

        public int m_revision;
        public string m_baseUrl;
        public PlatformInfo[] m_platform = new PlatformInfo[0];

        public static AppAssetInfo AssetInfo()
        {
            return new AppAssetInfo(AppManager.FEATURE, "AppInfo", AppManager.Format.SCRIPTABLE, AppManager.Variant.NONE);
        }
    }
}
