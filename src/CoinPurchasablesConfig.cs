/*
 * The items that are bought with gold coins (not through the store), such as the badge refill.
 */
using System.Collections.Generic;
using Pelsatia;
using UnityEngine;

	public class CoinPurchasablesConfig : MonoBehaviour
	{
		public List<CoinPurchasableItem> m_items = new List<CoinPurchasableItem>();

		public static AppAssetInfo AssetInfo()
		{
			return new AppAssetInfo("Config", "CoinPurchasablesConfig", AppManager.Format.PREFAB, AppManager.Variant.NONE);
		}

		public CoinPurchasableItem GetItemById(string id)
		{
			foreach (CoinPurchasableItem item in m_items)
			{
				if (item.m_id == id)
				{
					return item;
				}
			}

			return null;
		}
	}
