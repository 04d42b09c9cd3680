/*
 * The identities that bots take in online play when no human opponent is found: the account's
 * unique name, the short name shown in game and the avatar (empty for a random one).
 */
using System.Collections.Generic;
using Pelsatia;
using UnityEngine;

	public class BotConfig : MonoBehaviour
	{
		[System.Serializable]
		public class Bot
		{
			public string m_uniqueName;
			public string m_shortName;
			public string m_avatarId;
		}

		public List<Bot> m_bots = new List<Bot>();

		public static AppAssetInfo AssetInfo()
		{
			return new AppAssetInfo("Config", "BotConfig", AppManager.Format.PREFAB, AppManager.Variant.NONE);
		}

		public Bot GetByUniqueName(string uniqueName)
		{
			foreach (Bot bot in m_bots)
			{
				if (bot.m_uniqueName == uniqueName)
				{
					return bot;
				}
			}

			return null;
		}
	}
