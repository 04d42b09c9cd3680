/*
 * Plays the Pawn Stars logo animation behind a back button. Initialize attaches the back button
 * and finds the scene's UniSwfManager. It then binds the logo object under PawnStarsLogoPanel to
 * the PAWN_STARS_LOGO clip and plays it. Uninitialize hides and stops that clip, then detaches the
 * back button.
 */
using BellesWar;
using Pelsatia;
using UnityEngine;

/// <summary>
/// Panel logic used to control the Pawn Stars movie / story.
/// 
/// Resources/Scene/PawnStarsPanelLogic
/// </summary>
public class PawnStarsPanelLogic : PanelLogicBase {
	private UniSwfManagerTitleScene m_uniSwfManagerTitleScene;
	private GameObject m_swfObject;
	
	private GameObject m_backButtonPanel;

	public override void Initialize()
    {
		this.LoadAssetBundleTextures();
		
		m_backButtonPanel = this.Attach("TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);

		m_uniSwfManagerTitleScene = GameObject.Find("UniSwfManager").GetComponent<UniSwfManagerTitleScene>();
		m_swfObject = this.transform.Find("PawnStarsLogoPanel").Find("BwPawnStarsLogoSwf").gameObject;
		m_uniSwfManagerTitleScene.SetupSwf(GameSwfAnims.PAWN_STARS_LOGO, m_swfObject);
		
		// Setup goes through the scene manager, while playback goes through the inherited
		// uniSwfManager. Sound follows the audio manager's enableAudio flag.
		uniSwfManager.PlayMovieClip(GameSwfAnims.PAWN_STARS_LOGO, this.audioManager.enableAudio);		
	}
	
	public override void Uninitialize()
    {
		uniSwfManager.SetSwfObjectActive(GameSwfAnims.PAWN_STARS_LOGO, false);
		uniSwfManager.StopMovieClip(GameSwfAnims.PAWN_STARS_LOGO);

		this.Detach(ref m_backButtonPanel, "TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
	}
}
