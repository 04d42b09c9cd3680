// Stand-in for NGUI's UIPanel: the group of widgets under it; keeps the alpha that fades them together.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	[SerializeField] private float m_alpha = 1f;

	public float alpha
	{
		get { return m_alpha; }
		set { m_alpha = Mathf.Clamp(value, 0f, 1f); }
	}
}
