/*
 * Button component that stores an achievement ID and shows an icon through an NGUI UITexture.
 */
using UnityEngine;

public class AchievementButton : MonoBehaviour
{
	public UITexture	m_texture					= null;
	public UIButton		m_button					= null;

	// --------------------------------------------------------------------

	private string		m_achievementID				= string.Empty;

	// --------------------------------------------------------------------

	public string achievementID
	{
		get { return m_achievementID; }
		set { m_achievementID = value; }
	}

	// --------------------------------------------------------------------

	public Texture2D texture
	{
		// The as cast makes this return null when the widget's texture is not a Texture2D.
		get { return m_texture.mainTexture as Texture2D; }
		set
		{
			m_texture.mainTexture = value;
			// MarkAsChanged makes the widget refresh so the new texture appears.
			m_texture.MarkAsChanged();
		}
	}

	// --------------------------------------------------------------------

	public void OnPressed() 
	{
	}
}
