/*
 * Whether the holiday season is on: it turns on the holiday panel textures and scenery.
 */
using Pelsatia;
using UnityEngine;

namespace BellesWar
{
	public class HolidayConfig : MonoBehaviour
	{
		public bool m_isActive;

		public static AppAssetInfo AssetInfo()
		{
			return new AppAssetInfo("Config", "HolidayConfig", AppManager.Format.PREFAB, AppManager.Variant.NONE);
		}
	}
}
