// Stand-in for NGUI's UISprite: a widget that shows one sprite of an atlas, named by spriteName.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] private string m_spriteName = "";

	public string spriteName
	{
		get { return m_spriteName; }
		set { m_spriteName = value ?? ""; }
	}
}
