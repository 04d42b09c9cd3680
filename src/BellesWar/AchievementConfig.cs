/*
 * The achievement definitions (prefab Config/AchievementConfig) that AchievementManager serves by
 * id: each entry holds the achievement (title, id = the server's slug, texts, threshold, tier,
 * hidden flag, icon) and the profile stat whose saved value counts towards it. m_hiddenIcon is
 * shown for a hidden achievement that is still locked.
 */
using System.Collections.Generic;
using Pelsatia;
using UnityEngine;

namespace BellesWar
{
	public class AchievementConfig : MonoBehaviour
	{
		[System.Serializable]
		public class Entry
		{
			public ProfileEnum m_stat = ProfileEnum.NONE;
			public Achievement m_achievement = new Achievement();
		}

		public List<Entry> m_achievements = new List<Entry>();
		public Texture2D m_hiddenIcon;

		public static AppAssetInfo AssetInfo() {
			return new AppAssetInfo("Config", "AchievementConfig", AppManager.Format.PREFAB, AppManager.Variant.NONE);
		}
	}
}
