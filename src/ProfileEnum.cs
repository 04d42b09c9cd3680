/*
 * The player's profile stats. ProfileConfig's data names each stat by this number
 * (ProfileStat.m_enum), so every value keeps the number it has here.
 */


public enum ProfileEnum
{
	NONE = 0,

	// lives (badges) and first play
	LIVES = 1,
	LIVES_REFILL_TIME = 2,		// UTC start of the running life refill
	FIRST_RUN = 3,
	LIFE_PURCHASE_AVAILABLE = 4,

	// match results against the AI
	WINS = 10,
	LOSSES = 11,
	TIES = 12,
	GAMES = 13,
	CONSECUTIVE_LOSSES = 14,
	SP_LEVELS_CLEARED = 15,

	// online match results
	ONLINE_WINS = 20,
	ONLINE_LOSSES = 21,
	ONLINE_TIES = 22,
	ONLINE_GAMES = 23,
	ONLINE_QUITS = 24,
	ONLINE_BOT_WINS = 25,
	ONLINE_BOT_LOSSES = 26,
	ONLINE_BOT_TIES = 27,
	ONLINE_BOT_GAMES = 28,
	ONLINE_BOT_QUITS = 29,

	// achievement counters
	WAR_WINS = 40,
	HANDS_PLAYED = 41,
	HOURLY_WINS = 42,
	BEAT_CHARACTERS = 43,
	BEAT_GUN = 44,
	BEAT_KNIFE = 45,
	USED_GUN = 46,
	USED_KNIFE = 47,
	ACES_SHOT = 48,
	NO_WAR = 49,
	MATCH_KNIVES = 50,
	WEBSITE_VISITS = 51,
	WINS_YORK = 52,
	WINS_MARSHAL = 53,
	WINS_EVA = 54,
	WINS_SALLY = 55,
	CHRISTMAS_ACHIEVEMENT = 56,
	ELVIRA_ACHIEVEMENT = 57,
	OBJECTIVE_ID = 58,

	// scores and ratings (LEADER_ ones feed the leaderboards)
	HIGHEST_SCORE = 70,
	MARSHAL_RATING = 71,
	LEADER_HIGH_SCORE = 72,
	LEADER_MARSHAL_RATING = 73,

	// settings and identity
	AVATAR_ID = 80,
	AUDIO_ON = 81,
	MUSIC_ON = 82,
	EQUIPPED_DECK = 83,
	RECENT_OPPONENTS = 84,
	ELVIRA_AD_SHOWN = 85,

	// purchases, coins and power-ups
	GOLD_COINS = 100,
	FIRST_PURCHASE = 101,
	INITIAL_PURSE_AWARDED = 102,
	SLOT_CONVERTED = 103,
	CONTEST_TICKET = 104,
	POWER_UP_ITEM = 105,
	PRIMARY_POWER_UPS = 106,
	SECONDARY_POWER_UPS = 107,
	OLD_POWER_UPS = 108,
	OLD_OFFENSE_BOOSTS = 109,
	OLD_DEFENSE_BOOSTS = 110,
	LAW_MANS_HAND = 111,
	ELVIRA_DECK = 112,		// owns the Elvira deck (bought with coins)

	// weapon load out
	PRIMARY_WEAPON = 120,
	SECONDARY_WEAPON = 121,
}
