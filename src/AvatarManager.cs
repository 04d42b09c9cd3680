/*
 * Avatars: Initialize loads the avatar list (AvatarConfig) and its portraits. An avatar is
 * unlocked when it needs nothing, when the registered user completed its achievement, or when its
 * single or bundle purchase is owned. The avatar panel reads the unlocked, locked (achievement)
 * and purchasable lists; every portrait is found by avatar id, an unknown or empty id showing the
 * first avatar.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pelsatia;
using BellesWar;

public class AvatarManager : AppManagerBase<AvatarManager>
{
	private const DebugFilter.Level DEBUG_LEVEL = DebugFilter.Level.WARNINGS;
	private const DebugFilter.Detail DEBUG_DETAIL = DebugFilter.Detail.FUNCTION;
	private const DebugFilter.Output DEBUG_OUTPUT = DebugFilter.Output.LOG;

	private const int DOWNLOAD_TIMEOUT = 0;

	#region AvatarItem
	/// <summary>
	/// Wraps one config entry; index is the position in m_avatars after invalid entries are
	/// skipped, so it can differ from the position in the config list.
	/// </summary>
	private class AvatarEntry : AvatarItem
	{
		private AvatarConfig.Avatar m_data;

		public AvatarEntry(AvatarConfig.Avatar data, int index)
		{
			m_data = data;
			this.index = index;
		}

		public string id { get { return m_data.m_id; } }
		public int index { get; private set; }
		public string name { get { return m_data.m_name; } }
		public Texture2D image { get { return m_data.m_image; } }
		public AvatarLocking locking { get { return m_data.m_locking; } }
		public bool hidden { get { return m_data.m_hidden; } }
		public string achievementId { get { return m_data.m_achievementId; } }
		public string buySingleID { get { return m_data.m_buySingleID; } }
		public string buyBundleID { get { return m_data.m_buyBundleID; } }

		/// <summary>
		/// Computed on every read, not cached. An ACHIEVEMENT avatar reads false until
		/// AchievementManager has a registered user. PURCHASE is true if either id is owned. NONE,
		/// and any other value, is always unlocked.
		/// </summary>
		public bool unlocked
		{
			get
			{
				switch (locking)
				{
				case AvatarLocking.ACHIEVEMENT:
					return AchievementManager.instance.IsAchievementComplete(achievementId);
				case AvatarLocking.PURCHASE:
					return IsPurchased(buySingleID) || IsPurchased(buyBundleID);
				default:
					return true;
				}
			}
		}

		private static bool IsPurchased(string purchaseId)
		{
			// An empty id is never checked with PurchaseManager, so an avatar with only a bundle
			// id relies on that one alone.
			return !string.IsNullOrEmpty(purchaseId) && PurchaseManager.instance.CharacterIsPurchased(purchaseId);
		}
	}
	#endregion

	private List<AvatarEntry> m_avatars = new List<AvatarEntry>();
	private Dictionary<string, AvatarEntry> m_avatarsById = new Dictionary<string, AvatarEntry>();

	public AvatarManager() : base(DEBUG_LEVEL, DEBUG_DETAIL, DEBUG_OUTPUT)
	{
	}

	#region Initialization
	public void Initialize(CoroutineTracker tracker, object parameter, CoroutineManager.Callback callback)
	{
		CoroutineManager.instance.AddCoroutineCallback(tracker, parameter, DOWNLOAD_TIMEOUT, new CoroutineManager.Iterator(LoadAvatars), callback);
	}

	/// <summary>
	/// A missing config fails the tracker and leaves earlier lists untouched. Otherwise both
	/// collections are cleared first, so calling Initialize again rebuilds them instead of
	/// appending.
	/// </summary>
	private IEnumerator LoadAvatars(CoroutineIterator iterator)
	{
		AvatarConfig config = ConfigManager.instance.GetConfig<AvatarConfig>(AvatarConfig.AssetInfo());
		if (config == null)
		{
			m_debug.LogError("Avatar config missing");
			iterator.SetFailure();
			yield break;
		}

		m_avatars.Clear();
		m_avatarsById.Clear();
		foreach (AvatarConfig.Avatar data in config.m_avatars)
		{
			// An empty or repeated id is dropped. For example, ids "a", "a", "b" give entries "a"
			// (index 0) and "b" (index 1), and the second "a" is lost.
			if (string.IsNullOrEmpty(data.m_id) || m_avatarsById.ContainsKey(data.m_id))
			{
				m_debug.LogError("Avatar id missing or repeated: '" + data.m_id + "'");
				continue;
			}
			AvatarEntry entry = new AvatarEntry(data, m_avatars.Count);
			m_avatars.Add(entry);
			m_avatarsById.Add(entry.id, entry);
			// The entry is still kept, so GetAvatarImageById can return null for this id.
			if (entry.image == null)
			{
				m_debug.LogWarning("Avatar image missing: " + entry.id);
			}
			// one frame per portrait, so the loading screen keeps updating
			yield return null;
		}
	}
	#endregion

	#region Avatars
	/// <summary>
	/// Falls back to the first loaded avatar's image for a null, empty or unknown id. Only an
	/// unknown non-empty id logs a warning. Returns null when nothing loaded.
	/// </summary>
	public Texture2D GetAvatarImageById(string id)
	{
		AvatarEntry entry;
		if (!string.IsNullOrEmpty(id) && m_avatarsById.TryGetValue(id, out entry))
		{
			return entry.image;
		}
		if (!string.IsNullOrEmpty(id))
		{
			m_debug.LogWarning("Unknown avatar id: " + id);
		}
		return (m_avatars.Count > 0) ? m_avatars[0].image : null;
	}

	/// <summary>
	/// Returns the first entry in config order with that achievement id, whatever its locking type.
	/// </summary>
	public AvatarItem GetAvatarByAchievement(string achievementId)
	{
		if (!string.IsNullOrEmpty(achievementId))
		{
			foreach (AvatarEntry entry in m_avatars)
			{
				if (entry.achievementId == achievementId)
				{
					return entry;
				}
			}
		}
		return null;
	}

	public List<AvatarItem> GetAllUnlockedAvatars()
	{
		return Select(entry => entry.unlocked);
	}

	public List<AvatarItem> GetLockedAvatars()
	{
		// Hidden avatars are left out only while locked; once unlocked they appear in
		// GetAllUnlockedAvatars.
		return Select(entry => entry.locking == AvatarLocking.ACHIEVEMENT && !entry.hidden && !entry.unlocked);
	}

	public List<AvatarItem> GetPurchaseAvatars()
	{
		return Select(entry => entry.locking == AvatarLocking.PURCHASE && !entry.hidden && !entry.unlocked);
	}

	public string GetRandomAvatarId()
	{
		// Picks only from free, visible avatars, never from earned or bought ones. Random.Range
		// with ints excludes the maximum, so the index runs from 0 to Count-1.
		List<AvatarItem> unlocked = Select(entry => entry.locking == AvatarLocking.NONE && !entry.hidden);
		if (unlocked.Count == 0)
		{
			return string.Empty;
		}
		return unlocked[Random.Range(0, unlocked.Count)].id;
	}

	/// <summary>
	/// Builds a new list on each call, kept in config order; callers may change it without
	/// affecting m_avatars.
	/// </summary>
	private List<AvatarItem> Select(System.Predicate<AvatarEntry> keep)
	{
		List<AvatarItem> list = new List<AvatarItem>();
		foreach (AvatarEntry entry in m_avatars)
		{
			if (keep(entry))
			{
				list.Add(entry);
			}
		}
		return list;
	}
	#endregion
}
