/*
 * Shows a single add button that pushes the friend-add input panel, centered, when clicked, and
 * re-anchors and rescales that button to suit the screen orientation.
 */
using UnityEngine;

using BellesWar;
using Pelsatia;

///*****************************///
///AddButtonPanelLogic class

///Shows a button that opens the input panel
///for adding a friend

public class AddButtonPanelLogic: PanelLogicBase
{
	[SerializeField]
	private UIButton m_addButton;
	
	public override void Initialize()
	{
		UIEventListener.Get(m_addButton.gameObject).onClick = OnAddFriendClicked;
	}

	private void OnAddFriendClicked(GameObject ignore)
	{
		AppMonoManagerBase<PanelManager>.instance.Push(FriendAddInputLogic.prefabPath,UIAnchor.Side.Center,true);
	}
	
	/// <summary>
	/// Landscape uses the landscape anchor and scale constants; portrait and any unrecognized
	/// orientation fall to the default anchor at 1x scale.
	/// </summary>
	public override void SetLayout(AspectRatio aspect)
	{
		switch (aspect.GetOrientation())
		{
		case AspectRatio.LANDSCAPE:
			m_addButton.gameObject.Anchor(BUTTON_ANCHOR_X_RIGHT_LANDSCAPE, 0.025f);
			m_addButton.gameObject.Scale(BUTTON_SCALE_LANDSCAPE, BUTTON_SCALE_LANDSCAPE);
			break;
			
		case AspectRatio.PORTRAIT:
		default:
			m_addButton.gameObject.Anchor(BUTTON_ANCHOR_X_RIGHT_DEFAULT, 0.025f);
			m_addButton.gameObject.Scale(1f, 1f);
			break;
		}
	}
}
