/*
 * The avatar list (prefab Config/AvatarConfig) that AvatarManager serves: per avatar its id, name,
 * portrait, how it unlocks (freely, by the achievement in m_achievementId, or by the single or
 * bundle purchase ids) and whether it stays hidden while locked.
 */
using System.Collections.Generic;
using Pelsatia;
using UnityEngine;

public class AvatarConfig : MonoBehaviour
{
	[System.Serializable]
	public class Avatar
	{
		public string m_id = string.Empty;
		public string m_name = string.Empty;
		public Texture2D m_image;
		public AvatarLocking m_locking = AvatarLocking.NONE;
		public bool m_hidden;
		public string m_achievementId = string.Empty;
		public string m_buySingleID = string.Empty;
		public string m_buyBundleID = string.Empty;
	}

	public List<Avatar> m_avatars = new List<Avatar>();

	public static AppAssetInfo AssetInfo() {
		return new AppAssetInfo("Config", "AvatarConfig", AppManager.Format.PREFAB, AppManager.Variant.NONE);
	}
}
