/*
 * Colours a set of textures to show a toggle's down, up or disabled state, and flips that state on
 * a tap or gamepad action. Awake wires both input sources to ClickEvent. When the button belongs
 * to a RadioButtonController, ClickEvent ignores input and the controller sets isDown instead.
 */
using UnityEngine;

public class RadioButton : MonoBehaviour
{
	public enum RadioButtonType
	{
		NONE,
		SHADE
	}
	
	[SerializeField]
	RadioButtonType m_radioType;
	[SerializeField]
	UITexture[] m_radioElements;
	[SerializeField]
	bool m_startPressed;
	[SerializeField]
	bool m_canTapWhenDepressed;
	[SerializeField]
	Color m_defaultColor;
	[SerializeField]
	Color m_selectedColor;
	[SerializeField]
	Color m_disabledColor;
	[SerializeField]
	private bool m_isManagedByRadioButtonController = false;
	
	bool m_isDown = false;
	bool m_enabled = true;
	
	public bool startPressed { get { return m_startPressed; }}
	/// <summary>
	/// Setting isDown stores the state before recolouring. Depress does nothing while disabled, so
	/// the stored state is only shown once SetEnabled(true) recolours from m_isDown.
	/// </summary>
	public bool isDown { 
		get { return m_isDown; }
		set {
			m_isDown = value;
			Depress(value);
		}
	}

	public void SetEnabled(bool enable)
	{
		// Colours and the collider change only when the enabled state really changes, but the
		// gamepad flag below is written on every call.
		if (m_enabled != enable) 
		{
			m_enabled = enable;
			
			// disable appearance
			
			foreach (UITexture radio in m_radioElements) 
			{
				// Re-enabling picks the colour from m_isDown, so a button set down while disabled
				// shows as selected again.
				radio.color = enable ? (m_isDown ? m_selectedColor : m_defaultColor) : m_disabledColor;
			}
			
			// disable interaction
			
			collider.enabled = enable;
		}

		GamepadUiObject gamepadUiObject = this.GetComponent<GamepadUiObject>();
		if(gamepadUiObject != null)
			gamepadUiObject.isActive = enable;
	}
	
	void Awake()
	{
		UIEventListener.Get(this.gameObject).onClick += (GameObject go) => { ClickEvent(); };

		GamepadUiObject gamepadUiObject = this.GetComponent<GamepadUiObject>();
		if(gamepadUiObject != null)
			gamepadUiObject.gamepadUiObjectAction += (GameObject obj) => { ClickEvent(); };

		if (m_startPressed && m_enabled) { isDown = true; }
	}

	private void ClickEvent()
	{
		// && binds before ||, so this returns when the button is managed, or when it is already
		// down and m_canTapWhenDepressed is false. For example, a down button with that flag off
		// cannot be tapped back up.
		if (!m_canTapWhenDepressed && m_isDown || m_isManagedByRadioButtonController) { return; }
		
		m_isDown = !m_isDown;
		Depress(m_isDown);
	}
	
	private void Depress(bool depress)
	{
		if (m_enabled) 
		{
			foreach (UITexture tex in m_radioElements) {
				if (tex != null) {
					if (depress) {
						tex.color = m_selectedColor;
					} else {
						tex.color = m_defaultColor;
					}
				}
			}
		}
	}
}
