// Stand-in for NGUI's UIButton: a button that can be enabled or disabled. Disabled, it shows its
// disabled colour, turns off its collider if it has one, and UICamera.Click does not reach it.
using UnityEngine;

public class UIButton : UIButtonColor
{
	public Color disabledColor = Color.gray;

	private bool m_isEnabled = true;

	public bool isEnabled
	{
		get
		{
			Collider col = collider;
			return col != null ? col.enabled : m_isEnabled;
		}
		set
		{
			m_isEnabled = value;
			Collider col = collider;
			if (col != null)
			{
				col.enabled = value;
			}
			UpdateColor(value, false);
		}
	}

	/// <summary>Shows the default colour (enabled) or the disabled colour, at once or over the button's duration.</summary>
	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		Init();
		Color target = shouldBeEnabled ? defaultColor : disabledColor;
		TweenColor.Begin(tweenTarget, immediate ? 0f : duration, target);
	}

	protected override void OnPress(bool isPressed)
	{
		if (isEnabled)
		{
			base.OnPress(isPressed);
		}
	}
}
