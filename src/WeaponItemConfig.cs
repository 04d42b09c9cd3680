/*
 * Prefab config listing the attack, defend and powerup weapon items, located through AssetInfo as
 * Config/WeaponItemConfig.
 */
using Pelsatia;
using UnityEngine;

	public class WeaponItemConfig : MonoBehaviour
	{
		public AttackWeaponItem[] m_attackWeaponItems;
		public DefendWeaponItem[] m_defendWeaponItems;
		public PowerupWeaponItem[] m_powerupWeaponItems;

        public static AppAssetInfo AssetInfo() {
            return new AppAssetInfo("Config", "WeaponItemConfig", AppManager.Format.PREFAB, AppManager.Variant.NONE);
        }
    }
