/*
 * The single player opponents of the map by name, with their avatars.
 */
using System.Collections.Generic;
using Pelsatia;
using UnityEngine;

	public class OpponentConfig : MonoBehaviour
	{
		[System.Serializable]
		public class Opponent
		{
			public string m_name;
			public string m_avatarId;
		}

		public List<Opponent> m_opponents = new List<Opponent>();

		public static AppAssetInfo AssetInfo()
		{
			return new AppAssetInfo("Config", "OpponentConfig", AppManager.Format.PREFAB, AppManager.Variant.NONE);
		}
	}
