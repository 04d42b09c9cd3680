// Stand-in for NGUI's UIButtonColor: tints the button's target widget while it is pressed, and back
// to its default colour when released.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	/// <summary>The object whose widget is tinted (this object when left empty).</summary>
	public GameObject tweenTarget;
	public Color hover = new Color(0.88f, 0.88f, 0.88f, 1f);
	public Color pressed = new Color(0.7f, 0.7f, 0.7f, 1f);
	public float duration = 0.2f;

	private Color m_defaultColor;
	private bool m_hasDefault;

	/// <summary>The colour of the target when idle: the target widget's colour when first asked.</summary>
	public Color defaultColor
	{
		get
		{
			Init();
			return m_defaultColor;
		}
		set
		{
			Init();
			m_defaultColor = value;
		}
	}

	protected void Init()
	{
		if (m_hasDefault)
		{
			return;
		}
		m_hasDefault = true;
		if (tweenTarget == null)
		{
			tweenTarget = gameObject;
		}
		UIWidget widget = tweenTarget.GetComponent<UIWidget>();
		m_defaultColor = widget != null ? widget.color : Color.white;
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (enabled)
		{
			Init();
			TweenColor.Begin(tweenTarget, duration, isPressed ? pressed : m_defaultColor);
		}
	}
}
