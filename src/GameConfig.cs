/*
 * The game's tuning values: match and turn timers, bets and purse, badges (lives) and their
 * refill time, bonuses and the matchmaking slugs. ConfigManager serves it as gameConfig.
 */
using Pelsatia;
using UnityEngine;

	public class GameConfig : MonoBehaviour
	{
		// Timers (seconds)
		public float m_maxTime;
		public float m_maxDrawTime;
		public float m_maxDrawTimeSP;
		public float m_actionTimer;
		public float m_fadeTimer;
		public float m_gameResultDelayTimer;
		public float m_resultPtsCountUpTime;

		// Bets and coins
		public int m_minimumBet;
		public int m_mediumBet;
		public int m_maximumBet;
		public int m_initialPurseValue;
		public int m_powerupRefundValue;
		public int m_premierLeagueEntryCost;

		// Badges (lives): the cap, and the seconds until one badge comes back
		public int m_livesMaximum;
		public float m_livesRefillTime;

		// Points
		public int m_warWonBonus;

		// Multiplayer
		public float m_botMatchChance;
		public string m_matchSlug;
		public string m_automatchCoins;
		public string m_automatchNoCoins;
		public int m_friendListRefreshTime;

		// UI
		public float m_weaponButtonDisabledAlpha;

		public static AppAssetInfo AssetInfo()
		{
			return new AppAssetInfo("Config", "GameConfig", AppManager.Format.PREFAB, AppManager.Variant.NONE);
		}
	}
