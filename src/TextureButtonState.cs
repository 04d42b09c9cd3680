/*
 * Swaps a button's UITexture between a normal texture and a pressed texture. Awake finds the
 * UITexture through the UIButton's tween target and resolves both textures by name through
 * PanelManager, keeping the existing ones when no match is found.
 */
using UnityEngine;
using Pelsatia;

public class TextureButtonState : MonoBehaviour 
{
	public bool m_isToggle;
	UITexture m_target;
	
	Texture m_initialState;
	
	[SerializeField]
	Texture m_downState;
	
	bool m_isDown;
	public string normalStateName
	{
		get
		{
			if(m_initialState != null)
			{
				return m_initialState.name;
			}
			Debug.Log("m_initialState has not yet been initialized");
			return null;
		}
	}
	
	public string pressedStateName
	{
		get
		{
			if(m_downState != null)
			{
				return m_downState.name;
			}
			Debug.Log("m_downState has not yet been initialized");
			return null;
		}
	}
	
	public bool isDown
	{
		get
		{
			return m_isDown;
		}
		set
		{
			m_isDown = value;
		}
	}

	void Awake()
	{
		m_target = GetComponent<UIButton>().tweenTarget.GetComponent<UITexture>();
		
		Texture2D texture2D;
		
		texture2D = AppMonoManagerBase<PanelManager>.instance.GetTexture(m_target.mainTexture.name);
        if (texture2D == null)
        {
			Debug.LogWarning(m_target.mainTexture.name + " not found in any bundle");
            m_initialState = m_target.mainTexture;
        }
        else
        {
			m_initialState = texture2D;
        }
		
        texture2D = AppMonoManagerBase<PanelManager>.instance.GetTexture(m_downState.name);
        if (texture2D == null)
        {
			Debug.LogWarning(m_downState.name + " not found in any bundle");
			// Falls back to the serialized texture; a down texture that is not a Texture2D becomes
			// null here.
			texture2D = m_downState as Texture2D;
        }
		
        m_downState = texture2D;
	}
	
	void OnPress(bool isDown)
	{
		// A toggle shows its stored isDown state, set from outside, instead of the press itself.
		if(m_isToggle)
		{
			UpdateButtonState(m_isDown);
		}
		else
		{
			UpdateButtonState(isDown);
		}
	}
	
	public void UpdateButtonState(bool isDown)
	{
		m_target.mainTexture = isDown ? m_downState : m_initialState;
	}
	
	/// <summary>
	/// Unlike Awake, these setters have no fallback when the lookup fails, and nothing is redrawn
	/// until UpdateButtonState runs.
	/// </summary>
	public void SetInitialState(string textureName)
	{
		m_initialState = AppMonoManagerBase<PanelManager>.instance.GetTexture(textureName);
	}
	
	public void SetPressedState(string textureName)
	{
		m_downState = AppMonoManagerBase<PanelManager>.instance.GetTexture(textureName);
	}
}
