/*
 * Serializable achievement definition with title, ID, text shown before and after earning, a
 * threshold, a tier, a hidden flag and an icon. DeepCopy builds a separate instance with the same
 * field values.
 */
using UnityEngine;

[System.Serializable]
public class Achievement
{
	// ------------------------------------------------------------------------
	public string		m_title						= string.Empty;
	public string		m_ID						= string.Empty;
	public string		m_preEarnedDescription		= string.Empty;
	public string		m_earnedDescription			= string.Empty;

	public int			m_threshold					= 0;

	public int			m_objectiveTier				= 0;

	public bool			m_hidden					= false;

	public Texture2D	m_icon						= null;

	// ------------------------------------------------------------------------

	public Achievement DeepCopy()
	{
		// Sharing the strings is harmless because C# strings are immutable. m_icon is a Unity
		// object reference, so the copy and the original point at the same texture.
		return new Achievement()
		{
			m_title					= m_title,
			m_ID					= m_ID,
			m_preEarnedDescription	= m_preEarnedDescription,
			m_earnedDescription		= m_earnedDescription,
			m_threshold				= m_threshold,
			m_objectiveTier			= m_objectiveTier,
			m_hidden				= m_hidden,
			m_icon					= m_icon
		};
	}
}
