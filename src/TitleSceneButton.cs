/*
 * Wraps one title-scene button's GameObject, caching its UIButton and TextureButtonState on first
 * use. TrySetState applies an enabled flag along with normal and pressed textures. When the
 * textures must change but the button cannot yet be enabled, the request is stored as dirty and
 * DirtyUpdate retries it until it succeeds.
 */
using UnityEngine;
using Pelsatia;

[System.Serializable]
public class TitleSceneButton
{
	private const DebugFilter.Level DEBUG_LEVEL = DebugFilter.Level.VERBOSE;
	private const DebugFilter.Detail DEBUG_DETAIL = DebugFilter.Detail.FUNCTION;
	private const DebugFilter.Output DEBUG_OUTPUT = DebugFilter.Output.UI_LOG;
	
    private DebugFilter m_debug;
    // ---------------------------------------------------
		
	public TitleSceneButtonEnum button;
	public GameObject gameObject;
	
	private UIButton m_uiButton;
	private TextureButtonState m_textureButtonState;
	
	private bool m_dirty;
	private bool m_dirtyEnabled;
	private string m_dirtyNormalSprite;
	private string m_dirtyPressedSprite;
	// ---------------------------------------------------
	
	public TitleSceneButton()
	{
		m_debug = new DebugFilter(this, DebugFilter.Level.WARNINGS, DebugFilter.Detail.FUNCTION, DebugFilter.Output.UI_LOG, "|");
	}
	
	public bool isEnabled{ get { return m_uiButton != null ? m_uiButton.enabled : false; } }
	public bool isDirty { get { return m_dirty; } }
	
	public void UpdateSprite(bool isDown)
	{
		if(m_uiButton == null)
		{
			m_uiButton = gameObject.GetComponent<UIButton>();
			m_textureButtonState = m_uiButton.GetComponent<TextureButtonState>();
		}
		
		m_textureButtonState.UpdateButtonState(isDown);
	}
	
	/// <summary>
	/// Try to set the state, if we can't, it will be set on the next dirty update.
	/// </summary>
	public bool TrySetState(bool enabled, string normalSprite, string pressedSprite, bool retry = false)
	{
		if(m_uiButton == null)
		{
			m_uiButton = gameObject.GetComponent<UIButton>();
			m_textureButtonState = m_uiButton.GetComponent<TextureButtonState>();
		}
		
		string retryPrefix = retry ? "retry " : string.Empty;
		// Textures are replaced only when the normal name differs; otherwise only the enabled flag
		// is set.
		if(m_textureButtonState.normalStateName != normalSprite)
		{
			bool isEnabled = m_uiButton.enabled;
			if(!isEnabled)
			{
				// Enables the button briefly to test whether UIButton.isEnabled can become true;
				// if it still reads false, the old flag is restored and the request is deferred.
				m_uiButton.enabled = true;
			}
			if(m_uiButton.isEnabled == false)
			{
				m_uiButton.enabled = isEnabled;
				m_dirtyEnabled = enabled;
				m_dirtyNormalSprite = normalSprite;
				m_dirtyPressedSprite = pressedSprite;
				m_dirty = true;
				// Retries skip the pending log so that DirtyUpdate does not repeat it on every
				// call.
				if(!retry)
				{
					m_debug.LogVerbose("TitleScene button " + button.ToString() + " pending: " + enabled + "|" + normalSprite + "|" + pressedSprite);
				}
				return false;
			}
			
			m_debug.LogVerbose("TitleScene button " + button.ToString() + retryPrefix + " set sprites: " + normalSprite + "|" + pressedSprite);
			m_textureButtonState.SetInitialState(normalSprite);
			m_textureButtonState.SetPressedState(pressedSprite);
			// A disabled button shows its pressed texture, and an enabled one its normal texture.
			m_textureButtonState.UpdateButtonState(!enabled);
			
			if(!enabled)
			{
				m_uiButton.enabled = false;
			}
		}
		else
		{
			m_uiButton.enabled = enabled;
		}
		
		m_dirty = false;
		m_debug.LogVerbose("TitleScene button " + button.ToString() + retryPrefix + " set enable: " + enabled);
		return true;
	}
	
	/// <summary>
	/// Each call retries the last deferred request until TrySetState succeeds and clears m_dirty.
	/// </summary>
	public void DirtyUpdate()
	{
		if(m_dirty)
		{
			TrySetState(m_dirtyEnabled, m_dirtyNormalSprite, m_dirtyPressedSprite, true);
		}
	}
}
