/*
 * Config prefab holding the profile sections, located by AssetInfo under the Config feature by the
 * name ProfileConfig.
 */
using Pelsatia;
using UnityEngine;

public class ProfileConfig : MonoBehaviour
{
	public ProfileSection[] m_sections;

    public static AppAssetInfo AssetInfo() {
        return new AppAssetInfo("Config", "ProfileConfig", AppManager.Format.PREFAB, AppManager.Variant.NONE);
    }
}
