/*
 * Builds the player's profile once, on first use of instance, as one ProfileEntry per stat listed
 * in ProfileConfig, keyed by ProfileEnum. Every getter and setter goes through GetEntry: for an
 * unknown key it logs an error, getters return a fixed fallback and setters change nothing.
 * Initialize first converts old power-up counts into contest tickets, then sets every entry up
 * from the account's profile hash data, found by section key and then stat key. It reports whether
 * the profile should be saved. Save flushes PlayerPrefs and hands all entries to AccountManager;
 * the class also formats device names and rating strings.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Pelsatia;

public class ProfileManager : ProfileGetInterface, ProfileSetInterface, ProfileInterface
{
	public const int MINIMUM_NAME_LENGTH = 3;
	/// <summary>
	/// FormatDeviceName cuts the filtered name to this many characters.
	/// </summary>
	public const int MAXIMUM_NAME_LENGTH = 8;
	/// <summary>
	/// MarshalRatingToDecimal divides by this, so a rating of 135 becomes 0.5 and 270 becomes 1.0.
	/// </summary>
	private const float MAX_RATING = 270f;

	private const Pelsatia.DebugFilter.Level DEBUG_LEVEL = Pelsatia.DebugFilter.Level.WARNINGS;
	private const Pelsatia.DebugFilter.Detail DEBUG_DETAIL = Pelsatia.DebugFilter.Detail.FUNCTION;
	private const Pelsatia.DebugFilter.Output DEBUG_OUTPUT = Pelsatia.DebugFilter.Output.UI_LOG;

	/// <summary>
	/// Passed to every entry's Setup during Initialize; ExtractProfileData passes null instead.
	/// </summary>
	private const string CACHE_ID_OFFLINE = "OFFLINE";
	private Pelsatia.DebugFilter m_debug;

	// CONSTRUCTOR

	private ProfileManager()
	{
		m_debug = new Pelsatia.DebugFilter(this, DEBUG_LEVEL, DEBUG_DETAIL, DEBUG_OUTPUT, "|");

		// m_stats must be filled before any getter or setter runs, since GetEntry only finds stats
		// loaded here.
		LoadProfileData();
	}

	// VARIABLES

	private static ProfileManager s_instance = null;
	/// <summary>
	/// Handed out by GetEntry for unknown keys so the out value is never null; callers ignore it
	/// because GetEntry then returns false.
	/// </summary>
	private static ProfileEntry s_noEntry = new ProfileEntry();

	private ProfileConfig m_data;
	/// <summary>
	/// Holds one entry per ProfileEnum; when a stat appears in two sections, the first one loaded
	/// is kept.
	/// </summary>
	private Dictionary<ProfileEnum, ProfileEntry> m_stats = new Dictionary<ProfileEnum, ProfileEntry>();

	// STAT GETTERS

	// ProfileGetInterface
	bool ProfileGetInterface.GetBool(ProfileEnum key)
	{
		ProfileEntry entry;
		if (GetEntry("GetBool", key, out entry))
		{
			return entry.booleanValue;
		}

		return false;
	}

	void ProfileSetInterface.SetBool(ProfileEnum key, bool val)
	{
		ProfileEntry entry;
		if (GetEntry("SetBool", key, out entry))
		{
			entry.SetBoolean(val);
		}
	}

	// ProfileGetInterface
	int ProfileGetInterface.GetInt(ProfileEnum key)
	{
		ProfileEntry entry;
		if (GetEntry("GetInt", key, out entry))
		{
			return (int)entry.integerValue;
		}

		return 0;
	}

	void ProfileSetInterface.SetInt(ProfileEnum key, int val)
	{
		ProfileEntry entry;
		if (GetEntry("SetInt", key, out entry))
		{
			entry.SetInteger(val);
		}
	}
	// ProfileSetInterface
	int ProfileSetInterface.IncrementInt(ProfileEnum key)
	{
		// Goes through the getters and setters properties because the interface members are
		// explicit. For an unknown key the read gives 0 and the write is skipped, yet 1 is still
		// returned.
		int val = getters.GetInt(key) + 1;
		setters.SetInt(key, val);
		Debug.Log(string.Format("Increment {0}: {1}", key, val));
		return val;
	}
	
	// ProfileSetInterface
	int ProfileSetInterface.AddInt(ProfileEnum key, int value)
	{
		int val = getters.GetInt(key) + value;
		setters.SetInt(key, val);
		Debug.Log(string.Format(
			"Add {0} {1}: {2}", value, key, val));
		return val;
	}
	
	// ProfileSetInterface
	void ProfileSetInterface.LargerInt(ProfileEnum key, int value)
	{
		// Stored 5 with value 3 leaves 5; value 8 stores 8. Equal values write nothing.
		int val = getters.GetInt(key);
		if (value > val)
		{
			setters.SetInt(key, value);
			Debug.Log(string.Format("Larger {0}: {1}", key, value));
		}
	}
	
	// ProfileGetInterface
	float ProfileGetInterface.GetFloat(ProfileEnum key)
	{
		ProfileEntry entry;
		if (GetEntry("GetFloat", key, out entry))
		{
			return (float)entry.decimalValue;
		}

		return 0f;
	}

	void ProfileSetInterface.SetFloat(ProfileEnum key, float val)
	{
		ProfileEntry entry;
		if (GetEntry("SetFloat", key, out entry))
		{
			entry.SetDecimal(val);
		}
	}

	// ProfileGetInterface
	string ProfileGetInterface.GetString(ProfileEnum key)
	{
		ProfileEntry entry;
		if (GetEntry("GetString", key, out entry))
		{
			return entry.stringValue;
		}

		return string.Empty;
	}

	void ProfileSetInterface.SetString(ProfileEnum key, string val)
	{
		ProfileEntry entry;
		if (GetEntry("SetString", key, out entry))
		{
			entry.SetString(val);
		}
	}

	System.DateTime ProfileGetInterface.GetUtcTime(ProfileEnum key)
	{
		ProfileEntry entry;
		if (GetEntry("GetUtcTime", key, out entry))
		{
			return entry.utcTimeValue;
		}

		// An unknown key gives the current UTC time, not DateTime's default.
		return System.DateTime.UtcNow;
	}

	void ProfileSetInterface.SetUtcTime(ProfileEnum key, System.DateTime val)
	{
		ProfileEntry entry;
		if (GetEntry("SetUtcTime", key, out entry))
		{
			entry.SetUtcTime(val);
		}
	}

	string ProfileInterface.GetKeyString(ProfileEnum key)
	{
		ProfileEntry entry;
		if (GetEntry("GetKeyString", key, out entry))
		{
			return entry.keyPath;
		}

		return string.Empty;
	}

	// INITIALIZATION

	// ProfileInterface
	bool ProfileInterface.Initialize()
	{
		bool dirty = false;

		AccountInterface accounts = AccountManager.instance;

		// May be null; then every entry below is set up with a null value.
		Dictionary<object, object> hashData = accounts.GetProfileHashData();
		object val;

		string offlineId = CACHE_ID_OFFLINE;

		// The order matters: counts that the first conversion moves into the power-up stats are
		// turned into tickets by the second in the same call. With old offense boosts 2, none for
		// defense and purchaseAdd 3 for each weapon item, PRIMARY gets 5 and SECONDARY 3, and then
		// CONTEST_TICKET grows by 8.
		ConvertToPrimarySecondaryPowerups();
		ConvertToGoldenTickets();

		foreach (KeyValuePair<ProfileEnum, ProfileEntry> pair in m_stats)
		{
			ProfileEntry entry = pair.Value;

			// retrieve possible stat entry from hash table
			object dataVal = null;
			// A missing section, a section that is not a dictionary, or a missing stat key all
			// leave dataVal null.
			var dataSect = (hashData != null && hashData.TryGetValue(entry.sectionKey, out val)) ? val as Dictionary<object, object> : null;
			if (dataSect != null && dataSect.TryGetValue(entry.statKey, out val)) dataVal = val;

			// setup profile entry with initial server data
			bool initted = false;
			bool cached = false;
			entry.Setup(offlineId, dataVal, out initted, out cached);

			// Any entry that reports it was initialised or cached marks the whole profile dirty.
			dirty |= initted;
			dirty |= cached;
		}

		// return true if any data is changed
		// which should result in saving profile data
		return dirty;
	}

	// ProfileInterface
	Dictionary<ProfileEnum, ProfileEntry> ProfileInterface.ExtractProfileData(Dictionary<object, object> hashData)
	{
		// create entries for backup and restore

		Dictionary<ProfileEnum, ProfileEntry> data = new Dictionary<ProfileEnum, ProfileEntry>();

		// use dictionary that manages all possible profile entries

		if (hashData != null)
		{
			// Only stats found in hashData get an entry, so the result can be smaller than
			// m_stats; m_stats itself is left unchanged.
			foreach (KeyValuePair<ProfileEnum, ProfileEntry> pair in m_stats)
			{
				ProfileEntry entry = pair.Value;

				// get corresponding hash data if exists

				object val;
				var dataSect = hashData.TryGetValue(entry.sectionKey, out val) ? val as Dictionary<object, object> : null;

				if (dataSect != null && dataSect.TryGetValue(entry.statKey, out val))
				{
					// create empty copy of entry and setup with input data

					ProfileEntry sync = new ProfileEntry();
					bool initted;
					bool cached;
					// The copy takes its definition from the live entry, then holds the given
					// value; the Setup flags are not used.
					sync.Initialize(entry);
					sync.Setup(null, val, out initted, out cached);

					// add entry to list

					data.Add(sync.statEnum, sync);
				}
			}
		}

		return data;
	}

	// SAVING

	void ProfileInterface.Save()
	{
		// Routes through the singleton, which is this object whenever it was created through
		// instance.
		instance.Save(null);
	}

	void ProfileInterface.Save(System.Action<bool> callback)
	{
		m_debug.Log("Saving PlayerPrefs.");

		// Local prefs are flushed first, then the full stat set goes to the account along with the
		// callback.
		UnityEngine.PlayerPrefs.Save();

		AccountManager.instance.SaveProfile(m_stats, callback);
	}

	// DEVICE NAME

	string ProfileInterface.FormatDeviceName(string name)
	{
		// filter unsupported characters
		string filterName = FilterDeviceName(name);

		// cut off remainder
		if (filterName.Length >= ProfileManager.MAXIMUM_NAME_LENGTH)
		{
			// "My-Phone 123!" filters to "My Phone 123", 12 characters, and is cut to "My Phone";
			// the Trim below drops a space left at the cut.
			filterName = filterName.Substring(0, ProfileManager.MAXIMUM_NAME_LENGTH);
		}

		return filterName.Trim();
	}

	string ProfileInterface.GetSystemDeviceName()
	{
		return profile.FormatDeviceName(UnityEngine.SystemInfo.deviceName);
	}

	// IMPLEMENTATION

	public static ProfileInterface instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new ProfileManager();
			}

			return s_instance;
		}
	}

	/// <summary>
	/// Explicit interface members can't be called on this directly; these properties give typed
	/// access to them.
	/// </summary>
	private ProfileGetInterface getters { get { return this; } }
	private ProfileSetInterface setters { get { return this; } }

	private bool GetEntry(string func, ProfileEnum key, out ProfileEntry entry)
	{
		if (m_stats.ContainsKey(key))
		{
			entry = m_stats[key];
			return true;
		}

		Debug.LogError(func + " stat '" + key + "' definition missing");

		entry = s_noEntry;
		return false;
	}

	private void LoadProfileData()
	{
		m_data = AppManagerBase<ConfigManager>.instance.GetConfig<ProfileConfig>(ProfileConfig.AssetInfo());

		foreach (ProfileSection section in m_data.m_sections)
		{
			foreach (ProfileStat stat in section.m_stats)
			{
				ProfileEntry entry = new ProfileEntry();
				if (!entry.Initialize(section, stat))
				{
					Debug.LogError("Profile stat '" + stat.m_enum + "' has invalid definition");
				}
				else
				{
					if (!m_stats.ContainsKey(entry.statEnum))
					{
						m_stats.Add(entry.statEnum, entry);
					}
					else
					{
						ProfileEntry add = m_stats[entry.statEnum];
						Debug.LogError("Profile stat '" + entry.statEnum + "' exists in section '" + add.sectionEnum + "' and '" + entry.sectionEnum + "'");
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs only while old counts are above zero and zeroes them first, so a later Initialize finds
	/// nothing to convert; each conversion saves at once.
	/// </summary>
	private void ConvertToPrimarySecondaryPowerups() {
		int oldOffenseBoosts = instance.GetInt(ProfileEnum.OLD_OFFENSE_BOOSTS);
		int oldDefenseBoosts = instance.GetInt(ProfileEnum.OLD_DEFENSE_BOOSTS);
		if (oldOffenseBoosts > 0 || oldDefenseBoosts > 0) {
			instance.SetInt(ProfileEnum.OLD_OFFENSE_BOOSTS, 0);
			instance.SetInt(ProfileEnum.OLD_DEFENSE_BOOSTS, 0);

			// The player gets one purchase's worth of each weapon power-up on top of the old
			// count.
			int doubleAttackAdd = WeaponItemManager.instance.GetWeaponItem(WeaponPowerup.DOUBLE_ATTACK).m_purchaseAdd;
			int doubleDefendAdd = WeaponItemManager.instance.GetWeaponItem(WeaponPowerup.DOUBLE_DEFEND).m_purchaseAdd;

			instance.SetInt(ProfileEnum.PRIMARY_POWER_UPS, oldOffenseBoosts + doubleAttackAdd);
			instance.SetInt(ProfileEnum.SECONDARY_POWER_UPS, oldDefenseBoosts + doubleDefendAdd);

			instance.Save();
		}
	}

	private void ConvertToGoldenTickets() {
		int primaryCount = instance.GetInt(ProfileEnum.PRIMARY_POWER_UPS);
		int secondaryCount = instance.GetInt(ProfileEnum.SECONDARY_POWER_UPS);
		if (primaryCount > 0 || secondaryCount > 0) {
			int ticketCount = 0;
			if (primaryCount > 0) {
				ticketCount += primaryCount;
				instance.SetInt(ProfileEnum.PRIMARY_POWER_UPS, 0);
			}
			if (secondaryCount > 0) {
				ticketCount += secondaryCount;
				instance.SetInt(ProfileEnum.SECONDARY_POWER_UPS, 0);
			}

			// The total also goes into OLD_POWER_UPS, while CONTEST_TICKET is added to, not
			// replaced.
			instance.SetInt(ProfileEnum.OLD_POWER_UPS, ticketCount);
			instance.AddInt(ProfileEnum.CONTEST_TICKET, ticketCount);
			instance.SetInt(ProfileEnum.POWER_UP_ITEM, 0);

			instance.Save();
		}
	}

	private ProfileInterface profile { get { return this; } }

	private string FilterDeviceName(string deviceName)
	{
		StringBuilder stack = new StringBuilder();

		// Only ASCII digits and letters are kept; '-', '_' and ' ' become spaces, and every other
		// character, including non-ASCII letters, is dropped.
		foreach (char letter in deviceName)
		{
			// 1. numeric

			if (letter >= '0' && letter <= '9')
			{
				stack.Append(letter);
			}

			// 2. alphabetical

			else if (letter >= 'a' && letter <= 'z' || letter >= 'A' && letter <= 'Z')
			{
				stack.Append(letter);
			}

			// 3. symbolic

			else if (letter == '-' || letter == '_' || letter == ' ')
			{
				stack.Append(' ');
			}

			// 4. remove other
		}

		return stack.ToString().Trim();
	}
	
	private float MarshalRatingToDecimal(int rating)
	{
		return (float)rating / ProfileManager.MAX_RATING;
	}

	private string ConvertDecimalToString(float dec, bool allowGreaterThanOne)
	{
		// Rounded to three places before the check, so 0.9996 counts as 1.0 and yields ".999"
		// unless values above one are allowed.
		dec = (float)System.Math.Round(dec, 3);
		if (!allowGreaterThanOne && dec >= 1.0f)
		{
			return ".999";
		}

		// Formatting with the invariant culture keeps '.' as the separator, so the split always
		// gives two parts. Rating 135 gives "0.500", post "500", ten = 500, and the digits 5, 0, 0
		// rebuild ".500".
		string[] nums = ((float)System.Math.Round(dec, 3)).ToString("F3", System.Globalization.CultureInfo.InvariantCulture).Split(new char[] { '.' });
		string postDecimal = nums[1];
		string preDecimal = nums[0];
		string n1 = "0", n2 = "0", n3 = "0";
		int ten = int.Parse(postDecimal);
		string retString = string.Empty;

		n1 = ((ten % 10).ToString());
		n2 = ((ten % 100 / 10).ToString());
		n3 = ((ten % 1000 / 100).ToString());
		retString = string.Format("{0}{1}{2}{3}", ".", n3, n2, n1);
		// With values above one allowed, the whole part is put back: rating 540 gives 2.0 and
		// "2.000".
		if (allowGreaterThanOne)
		{
			retString = string.Format("{0}{1}", preDecimal, retString);
		}

		return retString;
	}

	//The rating is currently thought to never rise above 270.0f thereby making it mathematically simple to marshal from an integer we can send to SFS as a zero-padded list.
	public string ConvertRatingToDecimalString(int rating, bool allowGreaterThanOne = false)
	{
		string ret = string.Empty;
		ret = ConvertDecimalToString(MarshalRatingToDecimal(rating), allowGreaterThanOne);
		// A short result is only logged; it is still returned.
		if (ret.Length < 4)
		{
			Debug.LogWarning("Ranking decimal string should not be less than 4 characters!");
		}

		return ret;
	}

    public int GetBadgeCount()
    {
        // The unlimited-badges cheat reports 99 whatever LIVES holds.
        if (AppManager.instance.cheats.unlimitedBadges) {
            return 99;
        }
        return instance.GetInt(ProfileEnum.LIVES);
    }

}

/// <summary>
/// One group of stats in ProfileConfig; LoadProfileData walks the sections and their m_stats in
/// order, and m_key is the section's key in the profile hash data.
/// </summary>
[System.Serializable]
public class ProfileSection
{
	public enum Enum
	{
		STATISTIC,
		PURCHASE,
		SETTING,
		LINK,
		LEADERBOARD
	}

	public ProfileSection.Enum m_enum;
	public string m_key = string.Empty;
	public bool m_noDefault;
	public ProfileStat[] m_stats;
}

[System.Serializable]
public class ProfileStat
{
	public enum Type
	{
		BOOLEAN,
		INTEGER,
		DECIMAL,
		STRING,
		UTC_TIME
	}

	/// <summary>
	/// Must be unique across all sections, or every later definition is rejected with an error.
	/// </summary>
	public ProfileEnum m_enum;
	public ProfileStat.Type m_type;
	public string m_key = string.Empty;
	public string m_strDefault;
}
