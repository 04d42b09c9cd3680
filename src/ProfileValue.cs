/*
 * The value of one profile stat, one field per stat type (ProfileStat.Type); a value type, so that
 * a ProfileEntry's current and default values are copies.
 */
using System;


public struct ProfileValue
{
	public bool m_boolean;
	public long m_integer;
	public double m_decimal;
	public string m_string;
	public DateTime m_utcTime;
}
