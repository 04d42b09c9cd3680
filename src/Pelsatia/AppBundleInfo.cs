/*
 * One build of an asset bundle: the target and pitch it was made for (NONE matches any) and its
 * CRC for the download cache.
 */
using System;
using System.Collections.Generic;

namespace Pelsatia
{
    [Serializable]
    public class AppBundleInfo
    {
        public AppManager.Target m_target;
        public AppManager.Pitch m_pitch;
        public int m_crc;

        /// <summary>
        /// Returns the first entry in list order whose target and pitch each are NONE or equal the
        /// state's. Null entries are skipped. A null list or no match gives null. Order matters: if
        /// a {NONE, NONE} entry comes before a specific one, it matches every state, so the
        /// specific entry is never returned.
        /// </summary>
        public static AppBundleInfo GetBundle(List<AppBundleInfo> bundles, AppManager.State state)
        {
            if (bundles != null)
            {
                foreach (AppBundleInfo bundle in bundles)
                {
                    if (bundle != null
                        && (bundle.m_target == AppManager.Target.NONE || bundle.m_target == state.target)
                        && (bundle.m_pitch == AppManager.Pitch.NONE || bundle.m_pitch == state.pitch))
                    {
                        return bundle;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Always returns a new list, which is empty when bundles is null. Each element is copied
        /// through DeepCopy.
        /// </summary>
        public static List<AppBundleInfo> DeepCopyList(List<AppBundleInfo> bundles)
        {
            List<AppBundleInfo> copy = new List<AppBundleInfo>();
            if (bundles != null)
            {
                foreach (AppBundleInfo bundle in bundles)
                {
                    copy.Add(bundle.DeepCopy());
                }
            }

            return copy;
        }

        /// <summary>
        /// All three fields are value types, so the copy shares no state with the original.
        /// </summary>
        public AppBundleInfo DeepCopy()
        {
            return new AppBundleInfo { m_target = m_target, m_pitch = m_pitch, m_crc = m_crc };
        }
    }
}
