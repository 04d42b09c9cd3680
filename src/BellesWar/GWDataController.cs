/*
 * Shared game data enums and edit-callback delegates cover several areas. Audio clip groups come
 * with their loop, order, polyphony, trigger and feature settings, and there are also deck themes,
 * posse request results, timeout mode and timer sounds. Most audio and timer enums pin explicit
 * numbers, so their members can be reordered without changing their values. Unnumbered enums such
 * as PosseRequestResult and DeckType number by position instead.
 */
namespace BellesWar
{
	public delegate void AccountValueEditHandler(string message);
	
	/// <summary>
	/// Numbers leave gaps, such as 14 to 19, 33 to 36 and 78, that no member uses; a new member
	/// must pick an unused number or it aliases an existing one.
	/// </summary>
	public enum AudioClipGroupName
	{
		NONE							= 0,
		
		MUSIC_MENU						= 10,
		MUSIC_GAME						= 11,
		MUSIC_WINNER					= 12,
		MUSIC_LOSER						= 13,
		
		SFX_BUTTON_CLICK_1				= 20,
		SFX_BUTTON_CLICK_2				= 21,
		SFX_BUTTON_CLICK_3				= 22,
		SFX_BUTTON_CLICK_4				= 23,
		SFX_PAGE_TURN					= 30,
		SFX_STORE_PURCHASE				= 31,
		SFX_BIRD_CHIRP					= 32,
		SFX_POINTS_TALLY				= 37,
		
		SFX_WHOOSH_1					= 38,
		SFX_WHOOSH_2					= 39,
		SFX_WHOOSH_3					= 40,
		SFX_IMPACT_1					= 41,
		SFX_CARD_DEAL					= 42,
		SFX_CARD_FLIP					= 43,
		SFX_CARD_TAKE					= 44,
		SFX_GUN_ACTIVE					= 45,
		SFX_KNIFE_ACTIVE				= 46,
		SFX_POINTS						= 47,
		SFX_WAR_CARD_DEAL				= 48,
		SFX_WAR_RESULT_GUN_SHOTS		= 49,
		
		SFX_HUD_TAP						= 50,
		SFX_CARD_TAP					= 51,
		SFX_GUN_TAP						= 52,
		SFX_KNIFE_TAP					= 53,
		SFX_GUN_SUCCESS					= 54,
		SFX_GUN_EMPTY					= 55,
		SFX_GUN_FAIL					= 56,
		SFX_KNIFE_SUCCESS				= 57,
		SFX_KNIFE_EMPTY					= 58,
		SFX_KNIFE_FAIL					= 59,
		SFX_WHOOSH_4					= 60,
		SFX_WHOOSH_5					= 61,
		SFX_IMPACT_2					= 62,
		SFX_WHOOSH_6					= 63,
		SFX_GUN_USE_MISC				= 64,
		SFX_KNIFE_USE_MISC				= 65,
		SFX_GAME_START					= 66,
		SFX_GAME_END					= 67,
		
		VO_GAME_START					= 68,
		VO_GAME_END						= 69,
		VO_WELCOME						= 70,
		VO_MULTIPLAYER					= 71,
		VO_AVATAR_SELECT				= 72,
		VO_WEAPON_LOADOUT				= 73,
		VO_TUTORIAL_PAGES				= 74,
		VO_OUT_OF_BADGES				= 75,
		VO_FEATS_BEST_OF_LUCK			= 76,
		VO_STORE_PURCHASE				= 77,
		
		VO_READY						= 79,
		VO_SET							= 80,
		VO_GO							= 81,
		VO_PLAYER_IDLE					= 82,
		VO_GUN_SUCCESS					= 83,
		VO_KNIFE_SUCCESS				= 84,
		VO_WEAPON_DEFLECT				= 85,
		VO_WEAPON_FAIL					= 86,
		VO_WAR_SINGLE					= 87,
		VO_WAR_DOUBLE					= 88,
		VO_WAR_TRIPLE					= 89,
		VO_SFX_HORSE_GALLOP				= 90,
		VO_RESULT_WIN					= 91,
		VO_RESULT_LOSS					= 92,
		VO_RESULT_TIE					= 93
	}
	
	public enum AudioClipLoopType
	{
		DEFAULT,
		LOOP,
		NO_LOOP
	}
	
	public enum AudioClipOrder
	{
		RANDOM
	}
	
	public enum AudioClipPolyphonyType
	{
		DEFAULT,
		POLYPHONY,
		MONO_OLDEST
	}
	
	public enum AudioEventTrigger
	{
		AWAKE,
		CLICK
	}
	
	/// <summary>
	/// Numbering skips 1, so casting 1 to AudioFeature yields a value with no name.
	/// </summary>
	public enum AudioFeature
	{
		NONE		= 0,
		MUSIC		= 2,
		SFX			= 3,
		VO			= 4
	}
	
	public enum DeadManStatus
	{
		NONE,
		PENDING,
		ACTIVATED,
		DEACTIVATED,
		IN_PROGRESS,
		COMPLETED
	}
	
	public enum DeckType
	{
		DEFAULT,
		FOURTH_OF_JULY,
		MYSTIC,
		ELVIRA,
		THIRTEEN,
		CHRISTMAS
	}

	public delegate void FriendValueEditHandler(string title, string message);
	
	/// <summary>
	/// Inserting a member here renumbers every member after it.
	/// </summary>
	public enum PosseRequestResult
	{
	    NONE,
	    
	    POSSE_NAME_TAKEN,
	    POSSE_NOT_FOUND,
	    POSSE_FULL,
	    POSSE_ALREADY_MEMBER,
	    POSSE_NOT_CREATOR,
	    POSSE_NOT_MEMBER,
	    PLAYER_NOT_CONNECTED,
	    NO_GAME_ADDED,
	    FAILED_ACCESS,
	    TIME_OUT,
	    REQUEST_SUCCESS,
	    
	    POSSE_CREATED,
	    POSSE_DESTROYED,
	    POSSE_JOINED,
	    POSSE_MEMBER_REMOVED,
	    POSSE_LEFT,
	    GAME_ADDED,
	    DISCONNECT_ADDED,
	    POSSE_NAME_SET
	};
	
	public delegate void PosseValueEditHandler(string title, string message);
	
	public enum TimeoutMode
	{
		NONE,
		ENABLED,
		DISABLED
	}
	
	/// <summary>
	/// Numeric order is not countdown order: the zero-second sounds are 5 and 6, after the
	/// ten-second ones at 2 and 4.
	/// </summary>
	public enum TimerSoundName
	{
		NONE							= 0,
		SFX_SECONDS_LEFT_30				= 1,
		SFX_SECONDS_LEFT_10				= 2,
		VO_SECONDS_LEFT_30				= 3,
		VO_SECONDS_LEFT_10				= 4,
		SFX_SECONDS_LEFT_0				= 5,
		VO_SECONDS_LEFT_0				= 6
	}
	
	/// <summary>
	/// There is no Flags attribute, so ANY is a value of its own even though 3 equals SUCCESS |
	/// FAILURE.
	/// </summary>
	public enum TimerSoundResult
	{
		NONE							= 0,
		SUCCESS							= 1,
		FAILURE							= 2,
		ANY								= 3
	}
}
