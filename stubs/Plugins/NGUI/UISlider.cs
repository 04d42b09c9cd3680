// Stand-in for NGUI's UISlider: a bar whose value runs from 0 to 1; ForceUpdate shows the value by
// scaling the foreground along x. A change of the value sends functionName(value) to the event receiver.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	/// <summary>The bar that grows with the value (optional).</summary>
	public Transform foreground;
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";

	[SerializeField] private float m_value = 1f;
	private Vector3 m_fullScale;
	private bool m_hasFullScale;

	public float sliderValue
	{
		get { return m_value; }
		set
		{
			float old = m_value;
			m_value = Mathf.Clamp(value, 0f, 1f);
			if (old != m_value && eventReceiver != null && !string.IsNullOrEmpty(functionName))
			{
				eventReceiver.SendMessage(functionName, m_value, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	private void Start()
	{
		ForceUpdate();
	}

	public void ForceUpdate()
	{
		if (foreground == null)
		{
			return;
		}
		if (!m_hasFullScale)
		{
			m_fullScale = foreground.localScale;
			m_hasFullScale = true;
		}
		foreground.localScale = new Vector3(m_fullScale.x * m_value, m_fullScale.y, m_fullScale.z);
	}
}
