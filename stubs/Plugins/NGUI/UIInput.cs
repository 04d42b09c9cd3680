// Stand-in for NGUI's UIInput: a text field. It keeps its text (cut to maxChars), shows it on its label,
// and on submit (Enter) sends OnSubmit(text) to its object. Text comes from UICamera.Type.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	/// <summary>The label that shows the text.</summary>
	public UILabel label;
	/// <summary>Longest text accepted (0: any length).</summary>
	public int maxChars;

	[SerializeField] private string m_text = "";
	private bool m_selected;

	public string text
	{
		get { return m_text; }
		set
		{
			string t = value ?? "";
			if (maxChars > 0 && t.Length > maxChars)
			{
				t = t.Substring(0, maxChars);
			}
			m_text = t;
			if (label != null)
			{
				label.text = t;
			}
		}
	}

	/// <summary>Whether the field has the keyboard focus.</summary>
	public bool selected
	{
		get { return m_selected; }
		set { m_selected = value; }
	}

	/// <summary>What NGUI does on Enter: the field loses focus and its object gets OnSubmit with the text.</summary>
	internal void Submit()
	{
		m_selected = false;
		gameObject.SendMessage("OnSubmit", m_text, SendMessageOptions.DontRequireReceiver);
	}
}
