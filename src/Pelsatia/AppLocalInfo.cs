/*
 * Information of a local build (revision 0): the name of the machine that built it.
 */
using UnityEngine;

namespace Pelsatia
{
    public class AppLocalInfo : MonoBehaviour
    {
        public string m_buildDeviceName;

        public static AppAssetInfo AssetInfo()
        {
            return new AppAssetInfo(AppManager.FEATURE, "AppLocalInfo", AppManager.Format.PREFAB, AppManager.Variant.NONE);
        }
    }
}
