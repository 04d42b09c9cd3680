/*
 * Serves the game's config prefabs: GetConfig loads one through AppManager's prefab loader the first
 * time it is asked for, keeps the instance across scenes and hands the same one back after that.
 * Initialize loads the configs read most (game, cards, credits, strings) into the fields below.
 * It also keeps the lives (badges): a match uses one, and while fewer than the maximum are left
 * one comes back each refill interval of the game config, counted from the time kept in the profile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsatia
{
	public class ConfigManager : AppManagerBase<ConfigManager>
	{
		#region Variables

		public CardConfig m_cardData;
		public CreditConfig m_creditData;
		public StringConfig m_stringData;

		private GameConfig m_gameConfig;
		private Dictionary<string, Component> m_configs = new Dictionary<string, Component>();

		#endregion

		#region Construction

		public ConfigManager() : base(DebugFilter.Level.WARNINGS, DebugFilter.Detail.FUNCTION, DebugFilter.Output.UI_LOG)
		{
		}

		#endregion

		#region Configs

		public GameConfig gameConfig { get { return m_gameConfig; } }

		public void Initialize(CoroutineTracker tracker, object parameter, CoroutineManager.Callback callback)
		{
			CoroutineManager.instance.AddCoroutineCallback(tracker, parameter, 0, LoadConfigs, callback);
		}

		public T GetConfig<T>(AppAssetInfo info) where T : Component
		{
			string path = AppManager.instance.GetAssetPath(info, AppManager.Storage.RESOURCE);
			Component config;
			if (m_configs.TryGetValue(path, out config) && config != null)
			{
				return config as T;
			}

			T loaded = AppManager.instance.LoadPrefabResource<T>(info);
			if (loaded == null)
			{
				m_debug.LogError("Config " + typeof(T).Name + " " + path + " load failed");
				return null;
			}
			UnityEngine.Object.DontDestroyOnLoad(loaded.gameObject);
			m_configs[path] = loaded;
			return loaded;
		}

		private IEnumerator LoadConfigs(CoroutineIterator iterator)
		{
			m_gameConfig = GetConfig<GameConfig>(GameConfig.AssetInfo());
			m_cardData = GetConfig<CardConfig>(CardConfig.AssetInfo());
			m_creditData = GetConfig<CreditConfig>(CreditConfig.AssetInfo());
			m_stringData = GetConfig<StringConfig>(StringConfig.AssetInfo());

			if (m_gameConfig == null || m_cardData == null || m_creditData == null || m_stringData == null)
			{
				iterator.SetFailure();
			}
			yield break;
		}

		#endregion

		#region Lives

		// time left until the next life comes back (zero when the lives are full)
		public TimeSpan nextLivesRefill
		{
			get
			{
				if (!UpdateLives())
				{
					return TimeSpan.Zero;
				}
				DateTime next = ProfileManager.instance.GetUtcTime(ProfileEnum.LIVES_REFILL_TIME) + livesRefillInterval;
				TimeSpan left = next - DateTime.UtcNow;
				return (left > TimeSpan.Zero) ? left : TimeSpan.Zero;
			}
		}

		// a match uses up a life; the refill interval starts when the lives drop below the maximum
		public void DecrementLives()
		{
			ProfileInterface profile = ProfileManager.instance;
			int lives = profile.GetInt(ProfileEnum.LIVES);
			if (lives <= 0)
			{
				m_debug.LogWarning("No lives left to use");
				return;
			}
			if (!UpdateLives())
			{
				profile.SetUtcTime(ProfileEnum.LIVES_REFILL_TIME, DateTime.UtcNow);
			}
			profile.AddInt(ProfileEnum.LIVES, -1);
			profile.Save();
		}

		// a paid refill fills the lives up to the maximum
		public void RefillLives()
		{
			ProfileInterface profile = ProfileManager.instance;
			profile.SetInt(ProfileEnum.LIVES, livesMaximum);
			profile.Save();
		}

		private int livesMaximum
		{
			get { return (m_gameConfig != null) ? m_gameConfig.m_livesMaximum : 0; }
		}

		private TimeSpan livesRefillInterval
		{
			get { return TimeSpan.FromSeconds((m_gameConfig != null) ? m_gameConfig.m_livesRefillTime : 0f); }
		}

		// gives back the lives whose refill interval has passed; true while lives are still missing
		private bool UpdateLives()
		{
			ProfileInterface profile = ProfileManager.instance;
			int lives = profile.GetInt(ProfileEnum.LIVES);
			if (lives >= livesMaximum || livesRefillInterval <= TimeSpan.Zero)
			{
				return false;
			}

			DateTime now = DateTime.UtcNow;
			DateTime start = profile.GetUtcTime(ProfileEnum.LIVES_REFILL_TIME);
			if (start > now)
			{
				start = now;
			}
			long refills = (now - start).Ticks / livesRefillInterval.Ticks;
			if (refills > 0)
			{
				lives = (int)Math.Min(livesMaximum, lives + refills);
				profile.SetInt(ProfileEnum.LIVES, lives);
				profile.SetUtcTime(ProfileEnum.LIVES_REFILL_TIME, start.AddTicks(refills * livesRefillInterval.Ticks));
				profile.Save();
			}
			return lives < livesMaximum;
		}

		#endregion
	}
}
