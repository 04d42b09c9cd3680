/*
 * The achievement definitions (prefab Config/AchievementConfig) that AchievementManager serves by
 * id: title, id (the server's slug), texts, threshold, tier, hidden flag and icon, plus the icon
 * shown while a hidden one is still locked.
 */
using System.Collections.Generic;
using Pelsatia;
using UnityEngine;

namespace BellesWar
{
	public class AchievementConfig : MonoBehaviour
	{
		public List<Achievement> m_achievements = new List<Achievement>();
		public Texture2D m_hiddenIcon;

		public static AppAssetInfo AssetInfo() {
			return new AppAssetInfo("Config", "AchievementConfig", AppManager.Format.PREFAB, AppManager.Variant.NONE);
		}
	}
}
