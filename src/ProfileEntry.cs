using UnityEngine;
using System;
using Pelsatia;
using BellesWar;

//CLASS: ProfileEntry
//
//Wrapper for data value
public class ProfileEntry
{
    // === PRIVATE ===

    //MEMBER: m_section, m_stat
	//
	//Profile section and stat data objects
	private ProfileSection m_section;
	private ProfileStat m_stat;

	//MEMBER: m_default
	//
	//Default value
	private ProfileValue m_default;

	//MEMBER: m_cachePath
	//
	//Cache path for quick reference (used in retrieving)
	private string m_cachePath;

	//MEMBER: m_dirty
	//
	//Value has changes that has not been committed
	private bool m_dirty;

	//MEMBER: m_value
	//
	//Profile data value container
	private ProfileValue m_value;

    // === PUBLIC ===

	//PROPERTY: sectionEnum
	//sectionKey
	//statEnum, statType, statKey, keyPath
	//isDirty, needsOnlineSave
	//typed value *Value
	//string valueAsString
	//
	//Read-only data fields
	public ProfileSection.Enum sectionEnum { get { return m_section.m_enum; } }
	public string sectionKey { get { return m_section.m_key.ToString(); } }
	public ProfileEnum statEnum { get { return m_stat.m_enum; } }
	public ProfileStat.Type statType { get { return m_stat.m_type; } }
	public string statKey { get { return m_stat.m_key.ToString(); } }
	public string keyPath { get { return "data." + sectionKey + "." + statKey; } }
	public bool isDirty { get { return m_dirty; } }
	public bool needsOnlineSave
	{
		get
		{
			if (isDirty)
			{
				// NOTE: if not saving stat without default value, then always need to save, regardless
				if (!m_section.m_noDefault)
				{
					return true;
				}
				switch (m_stat.m_type)
				{
				case ProfileStat.Type.BOOLEAN: return (m_value.m_boolean != m_default.m_boolean);
				case ProfileStat.Type.INTEGER: return (m_value.m_integer != m_default.m_integer);
				case ProfileStat.Type.DECIMAL: return (m_value.m_decimal != m_default.m_decimal);
				case ProfileStat.Type.STRING: return (m_value.m_string != m_default.m_string);
				case ProfileStat.Type.UTC_TIME: return true;
				}
			}
			return false;
		}
	}
	public bool booleanValue
	{
		get
		{
			if (statType != ProfileStat.Type.BOOLEAN)
			{
				Debug.LogError(ErrorTypeMismatch("booleanValue"));
				return false;
			}
			return m_value.m_boolean;
		}
	}
	public Int64 integerValue
	{
		get
		{
			if (statType != ProfileStat.Type.INTEGER)
			{
				Debug.LogError(ErrorTypeMismatch("integerValue"));
				return 0;
			}
			return m_value.m_integer;
		}
	}
	public double decimalValue
	{
		get
		{
			if (statType != ProfileStat.Type.DECIMAL)
			{
				Debug.LogError(ErrorTypeMismatch("decimalValue"));
				return 0;
			}
			return m_value.m_decimal;
		}
	}
	public string stringValue
	{
		get
		{
			if (statType != ProfileStat.Type.STRING)
			{
				Debug.LogError(ErrorTypeMismatch("stringValue"));
				return string.Empty;
			}
			return m_value.m_string;
		}
	}
	public DateTime utcTimeValue
	{
		get
		{
			if (statType != ProfileStat.Type.UTC_TIME)
			{
				Debug.LogError(ErrorTypeMismatch("utcTimeValue"));
				return DateTime.UtcNow;
			}
			return m_value.m_utcTime;
		}
	}
	public string valueAsString
	{
		get
		{
			switch (statType)
			{
			case ProfileStat.Type.BOOLEAN: return booleanValue.ToString();
			case ProfileStat.Type.DECIMAL: return decimalValue.ToString();
			case ProfileStat.Type.INTEGER: return integerValue.ToString();
			case ProfileStat.Type.STRING: return stringValue.ToString();
			case ProfileStat.Type.UTC_TIME: return utcTimeValue.ToString();
			}
			Debug.LogError("valueAsString unexpected type: " + statType);
			return string.Empty;
		}
	}

	//FN: BuildCachePrefPath
	//
	//Builds local cache path based on input cache ID
	//
	//- cacheId:  id of UserData used for cache path
	//
	//RETURN: cache path string
	public string BuildCachePrefPath(string id)
	{
		return (string.IsNullOrEmpty(id) ? string.Empty : id + "." + sectionKey + "." + statKey);
	}

	//FN: SetBoolean
	//
	//Setter for boolean value
	//
	//- val:  value to set to if modification is needed
	//
	//RETURN: true if modified
	public bool SetBoolean(bool val)
	{
		if (statType != ProfileStat.Type.BOOLEAN)
		{
			Debug.LogError(ErrorTypeMismatch("SetBoolean"));
		}
		// NOTE: boolean types should not be saved locally when Hydra logged in, but need to cache it locally so we know whether it is modified
		else if (m_value.m_boolean != val)
		{
			m_value.m_boolean = val;
			m_dirty = true;
			if (m_cachePath != string.Empty)
			{
				PlayerPrefs.SetInt(m_cachePath, (m_value.m_boolean ? 1 : 0));
			}
			return true;
		}
		return false;
	}

	//FN: SetInteger
	//
	//Setter for integer value
	//
	//- val:  value to set to if modification is needed
	//
	//RETURN: true if modified
	public bool SetInteger(Int64 val)
	{
		if (statType != ProfileStat.Type.INTEGER)
		{
			Debug.LogError(ErrorTypeMismatch("SetInteger"));
		}
		else if (m_value.m_integer != val)
		{
			m_value.m_integer = val;
			m_dirty = true;
			if (m_cachePath != string.Empty)
			{
				PlayerPrefs.SetInt(m_cachePath, (int)m_value.m_integer);
			}
			return true;
		}
		return false;
	}

	//FN: SetDecimal
	//
	//Setter for decimal value
	//
	//- val:  value to set to if modification is needed
	//
	//RETURN: true if modified
	public bool SetDecimal(double val)
	{
		if (statType != ProfileStat.Type.DECIMAL)
		{
			Debug.LogError(ErrorTypeMismatch("SetDecimal"));
		}
		else if (m_value.m_decimal != val)
		{
			m_value.m_decimal = val;
			m_dirty = true;
			if (m_cachePath != string.Empty)
			{
				PlayerPrefs.SetFloat(m_cachePath, (float)m_value.m_decimal);
			}
			return true;
		}
		return false;
	}

	//FN: SetString
	//
	//Setter for string value
	//
	//- val:  value to set to if modification is needed
	//
	//RETURN: true if modified
	public bool SetString(string val)
	{
		if (statType != ProfileStat.Type.STRING)
		{
			Debug.LogError(ErrorTypeMismatch("SetString"));
		}
		else if (m_value.m_string != val)
		{
			m_value.m_string = val;
			m_dirty = true;
			if (m_cachePath != string.Empty)
			{
				PlayerPrefs.SetString(m_cachePath, m_value.m_string);
			}
			return true;
		}
		return false;
	}

	//FN: SetUtcTime
	//
	//Setter for utc time value
	//
	//- val:  value to set to if modification is needed
	//
	//RETURN: true if modified
	public bool SetUtcTime(DateTime val)
	{
		if (statType != ProfileStat.Type.UTC_TIME)
		{
			Debug.LogError(ErrorTypeMismatch("SetUtcTime"));
		}
		else if (m_value.m_utcTime != val)
		{
			m_value.m_utcTime = val;
			m_dirty = true;
			return true;
		}
		return false;
	}

	//FN: Initialize
	//  overloaded
	//
	//Initializes entry to a valid state according to data contained in profile section and stat objects
	//
	//- ProfileSection section:  section object
	//- ProfileStat stat:  stat object
	//
	//RETURN: true if successful
	public bool Initialize(ProfileEntry dup)
	{
		return Initialize(dup.m_section, dup.m_stat);
	}
	public bool Initialize(ProfileSection section, ProfileStat stat)
	{
		m_section = section;
		m_stat = stat;
		m_cachePath = string.Empty;
		m_dirty = false;

		if (m_stat.m_key == null || m_stat.m_key.Length < 1)
		{
			Debug.LogError(ErrorInitialize("key is empty"));
			return false;
		}
		switch (m_stat.m_type)
		{
		case ProfileStat.Type.BOOLEAN:
		{
			bool val;
			if (!bool.TryParse(m_stat.m_strDefault, out val))
			{
				Debug.LogError(ErrorDefaultString("!= bool"));
				return false;
			}
			m_default.m_boolean = val;
			break;
		}
		case ProfileStat.Type.INTEGER:
		{
			Int64 val;
			if (!Int64.TryParse(m_stat.m_strDefault, out val))
			{
				Debug.LogError(ErrorDefaultString("!= long"));
				return false;
			}
			m_default.m_integer = val;
			break;
		}
		case ProfileStat.Type.DECIMAL:
		{
			double val;
			if (!double.TryParse(m_stat.m_strDefault, out val))
			{
				Debug.LogError(ErrorDefaultString("!= double"));
				return false;
			}
			m_default.m_decimal = val;
			break;
		}
		case ProfileStat.Type.STRING:
		{
			if (m_stat.m_strDefault == null)
			{
				Debug.LogError(ErrorDefaultString("== null"));
				return false;
			}
			m_default.m_string = m_stat.m_strDefault;
			break;
		}
		case ProfileStat.Type.UTC_TIME:
		{
			// NOTE: only valid string is emepty, since keep track of current timestamp
			if (m_stat.m_strDefault != null && m_stat.m_strDefault != string.Empty)
			{
				Debug.LogError(ErrorDefaultString("must be empty for UTC time"));
				return false;
			}
			// NOTE: don't set for default, because setup needs to know which to fetch from cache as well as used as basis for dirty comparison,
			//       in this case we want user to provide default, default is only for when cache isnt available for the entry or not found
			break;
		}
		default:
			Debug.LogError(ErrorInitialize("type " + m_stat.m_type.ToString() + " is invalid"));
			return false;
		}
		return true;
	}

	//FN: Setup
	//
	//Load value from data object, local cache, or defaults
	//
	//- cacheId:  id of data object used for local cache
	//- valObj:  data object to load from
	//
	//- modified, defaulted:  set when the value has to be saved or the default value was used
	public void Setup(string cacheId, object valObj, out bool modified, out bool defaulted)
	{
		// set cache path
		m_cachePath = BuildCachePrefPath(cacheId);
		System.Type valType = (valObj != null ? valObj.GetType() : null);
		bool loggedIn = AccountManager.instance.CheckIfHydraLoggedIn();
		// NOTE: not sure if the _cachePath has been initialized yet for cache id, so use fresh dirty flag
		bool hasCache = PlayerPrefs.HasKey(m_cachePath);// data from Hydra may be null and carry into local
		// initialize or reset
		modified = defaulted = false;

		switch (m_stat.m_type)
		{
		case ProfileStat.Type.BOOLEAN:
			// NOTE: set whether modified, it will be reset false if it matches cache value
			if (valType == typeof(bool))// boolean type
			{
				m_value.m_boolean = (bool)valObj;
				if (m_cachePath != string.Empty)
				{
					PlayerPrefs.SetInt(m_cachePath, (m_value.m_boolean ? 1 : 0));
				}
			}
			// NOTE: only when logged in locally saved values are considered, so always return default value for hydra provided object
			else if (!loggedIn && hasCache && m_cachePath != string.Empty)
			{
				m_value.m_boolean = (PlayerPrefs.GetInt(m_cachePath) == 0 ? false : true);
			}
			else
			{
				if (valObj != null)
				{
					Debug.LogError(ErrorParseObject(valType, "!= bool"));
				}
				m_value.m_boolean = m_default.m_boolean;
				m_dirty = true;
				defaulted = true;
			}
			break;
		case ProfileStat.Type.INTEGER:
			if (valType == typeof(Int64))// integer type
			{
				m_value.m_integer = (Int64)valObj;
				if (m_cachePath != string.Empty)
				{
					PlayerPrefs.SetInt(m_cachePath, (int)m_value.m_integer);
				}
			}
			else if (!loggedIn && hasCache && m_cachePath != string.Empty)
			{
				m_value.m_integer = PlayerPrefs.GetInt(m_cachePath);
			}
			else
			{
				if (valObj != null)
				{
					Debug.LogError(ErrorParseObject(valType, "!= long"));
				}
				m_value.m_integer = m_default.m_integer;
				m_dirty = true;
				defaulted = true;
			}
			break;
		case ProfileStat.Type.DECIMAL:
			if (valType == typeof(double))// double type
			{
				m_value.m_decimal = (double)valObj;
				if (m_cachePath != string.Empty)
				{
					PlayerPrefs.SetFloat(m_cachePath, (float)m_value.m_decimal);
				}
			}
			else if (!loggedIn && hasCache && m_cachePath != string.Empty)
			{
				m_value.m_decimal = PlayerPrefs.GetFloat(m_cachePath);
			}
			else
			{
				if (valObj != null)
				{
					Debug.LogError(ErrorParseObject(valType, "!= double"));
				}
				m_value.m_decimal = m_default.m_decimal;
				m_dirty = true;
				defaulted = true;
			}
			break;
		case ProfileStat.Type.STRING:
			if (valType == typeof(string))// string type
			{
				m_value.m_string = valObj as string;
				if (m_cachePath != string.Empty)
				{
					PlayerPrefs.SetString(m_cachePath, m_value.m_string);
				}
			}
			else if (!loggedIn && hasCache && m_cachePath != string.Empty)
			{
				m_value.m_string = PlayerPrefs.GetString(m_cachePath);
			}
			else
			{
				if (valObj != null)
				{
					Debug.LogError(ErrorParseObject(valType, "!= string"));
				}
				m_value.m_string = m_default.m_string;
				m_dirty = true;
				defaulted = true;
			}
			break;
		case ProfileStat.Type.UTC_TIME:
			if (valType == typeof(Int64))// long type
			{
				m_value.m_utcTime = DateTime.FromBinary((Int64)valObj);
			}
			else if (valType == typeof(UInt64))// ulong type
			{
				Int64 binaryVal = (Int64)(UInt64)valObj;
				m_value.m_utcTime = DateTime.FromBinary(binaryVal);
			}
			else
			{
				if (valObj != null)
				{
					Debug.LogError(ErrorParseObject(valType, "!= long or ulong"));
				}
				m_value.m_utcTime = DateTime.UtcNow;// current time will be default
				// NOTE: this data type only gets stored on development, not when published
				modified = true;// ALWAYS set the flag since we're storing current time
				defaulted = true;
			}
			break;
		default:
			Debug.LogError(ErrorParse("type " + m_stat.m_type.ToString() + " is invalid"));
			return;
		}
		// NOTE: don't set modified to false regardless
		modified = (modified || defaulted);
	}

	//FN: ClearDirty
	//
	//Resets modified flag as if this is a fresh instance from server
	//
	public void ClearDirty()
	{
		m_dirty = false;
	}

	//FN: ErrorX
	//
	//Functions to format and return error messages
	//
	private string ErrorTypeMismatch(string func)
	{
		return (func + " stat '" + statEnum.ToString() + "' type mismatch " + statType.ToString());
	}
	private string ErrorDefaultString(string message)
	{
		return (ErrorInitialize("default string (" + m_stat.m_strDefault + ") " + message));
	}
	private string ErrorParseObject(System.Type objType, string message)
	{
		return (ErrorParse("object (" + objType.ToString() + ") " + message));
	}
	private string ErrorParse(string message)
	{
		return (ErrorStat("parse " + message));
	}
	private string ErrorInitialize(string message)
	{
		return (ErrorStat("init " + message));
	}
	private string ErrorStat(string message)
	{
		return ("Profile stat '" + m_stat.m_enum.ToString() + "' " + message);
	}
}
