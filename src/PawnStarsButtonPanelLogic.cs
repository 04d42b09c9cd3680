using UnityEngine;
using Pelsatia;

/// <summary>
/// Panel logic for the PawnStarsButtonPanel. This button provides the entry point into <c>PawnStarsPanel</c> from the main menu.
/// 
/// Resources/Scene/TitleScene/PawnStarsButtonPanel
/// </summary>
public class PawnStarsButtonPanelLogic : PanelLogicBase {
	private UIImageButton m_pawnStarsButton;

	public override void Initialize()
    {
		this.LoadAssetBundleTextures();
		
		m_pawnStarsButton = this.transform.Find("PawnStarsButton").GetComponent<UIImageButton>();
		UIEventListener.Get(m_pawnStarsButton.gameObject).onClick = PawnStarsClicked;
		
		m_pawnStarsButton.GetComponent<UIAnchor>().panelContainer = this.transform.parent.GetComponent<UIPanel>();
	}
	
	private void PawnStarsClicked(GameObject sender) {
		PanelManager.instance.Push("TitleScene/PawnStarsPanel", UIAnchor.Side.Center, true);
	}
}
