// Stand-in for NGUI's UILabel: a widget that keeps its text, font, effect and line width.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline
	}

	[SerializeField] private string m_text = "";
	[SerializeField] private UIFont m_font;
	[SerializeField] private Effect m_effectStyle = Effect.None;
	[SerializeField] private int m_lineWidth;

	public string text
	{
		get { return m_text; }
		set { m_text = value ?? ""; }
	}

	public UIFont font
	{
		get { return m_font; }
		set { m_font = value; }
	}

	public Effect effectStyle
	{
		get { return m_effectStyle; }
		set { m_effectStyle = value; }
	}

	/// <summary>Width in pixels at which the text wraps (0: no wrapping).</summary>
	public int lineWidth
	{
		get { return m_lineWidth; }
		set { m_lineWidth = value; }
	}
}
