/*
 * How an item is bought: free or for gold coins, its place in the store's order, and its
 * store id on each platform.
 */
using System;
using System.Collections.Generic;
using Pelsatia;

[Serializable]
public class PurchaseData
{
	public enum Payment
	{
		FREE,
		COINS,
	}

	[Serializable]
	public class Platform
	{
		public AppManager.Platform m_platform;
		public string m_storeId;
	}

	public Payment m_payment;
	public int m_priority;
	public List<Platform> m_platforms = new List<Platform>();

	// The entry of the platform, or an empty one (no store id) when the platform has none.
	public Platform GetPlatform(AppManager.Platform platform)
	{
		foreach (Platform entry in m_platforms)
		{
			if (entry.m_platform == platform)
			{
				return entry;
			}
		}

		return new Platform { m_platform = platform, m_storeId = string.Empty };
	}

	public PurchaseData DeepCopy()
	{
		PurchaseData copy = new PurchaseData { m_payment = m_payment, m_priority = m_priority };
		foreach (Platform entry in m_platforms)
		{
			copy.m_platforms.Add(new Platform { m_platform = entry.m_platform, m_storeId = entry.m_storeId });
		}

		return copy;
	}
}
