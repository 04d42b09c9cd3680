/*
 * Drives the single-player pause menu: Initialize finds the audio, music, resume and quit buttons
 * by child name, caches the scene controller, draws the two toggle icons from the current audio
 * settings and wires each button's click handler. The audio and music toggles flip a flag on the
 * audio manager, redraw their icon and save the profile. Resume and quit are passed straight to
 * the scene controller. SetLayout moves and scales only the resume and quit buttons, so it depends
 * on Initialize having filled those fields.
 */
using UnityEngine;
using Pelsatia;

public class SPPauseOptionsPanelLogic : Pelsatia.PanelLogicBase
{
	private GameObject m_audioButton;
	private GameObject m_musicButton;
	private GameObject m_resumeButton;
	private GameObject m_quitButton;
	private GameSceneController m_sceneController;	// Cache game scene controller for getting game state
	
	/// <summary>
	/// A missing child makes the .gameObject access throw here, so every named child must exist
	/// under this panel.
	/// </summary>
	public override void Initialize()
	{
		LoadAssetBundleTextures();
		
		// Assign all buttons to respectful game objects
		m_audioButton = transform.Find("AudioButton").gameObject;
		m_musicButton = transform.Find("MusicButton").gameObject;
		m_resumeButton = transform.Find("ResumeButton").gameObject;
		m_quitButton = transform.Find("QuitButton").gameObject;
		
		// Cache game scene contoller
		m_sceneController = GameObject.Find("SceneController").GetComponent<GameSceneController>();
		
		// Setup state of buttons
		SetupAudioButton();
		SetupMusicButton();
		
		// Add delegate methods to buttons
		UIEventListener.Get(m_audioButton).onClick = this.AudioClicked;
		UIEventListener.Get(m_musicButton).onClick = this.MusicClicked;
		UIEventListener.Get(m_resumeButton).onClick = this.ResumeClicked;
		UIEventListener.Get(m_quitButton).onClick = this.QuitClicked;
	}
	
	#region Portrait and Landscape Button Handlers
	/// <summary>
	/// Each toggle flips the flag, redraws its icon from the new value, then saves the profile; two
	/// clicks return to the starting state.
	/// </summary>
	private void MusicClicked(GameObject sender)
	{
		audioManager.enableMusic = !audioManager.enableMusic;
		SetupMusicButton();
		ProfileManager.instance.Save();
	}
	
	private void AudioClicked(GameObject sender)
	{
		audioManager.enableAudio = !audioManager.enableAudio;
		SetupAudioButton();
		ProfileManager.instance.Save();
	}
	
	/// <summary>
	/// The off texture is used when audio is disabled and the on texture otherwise, so calling this
	/// at any time brings the icon back in line with the current flag.
	/// </summary>
	private void SetupAudioButton()
	{
		var button = m_audioButton.GetComponent<UIButton>();
		var image = button.transform.Find("Background").GetComponentInChildren<UITexture>();
		
		if( !audioManager.enableAudio ) {
			image.mainTexture = PanelManager.instance.GetTexture("BW_Sound_Off_Btn_s_SD");
		} else {
			image.mainTexture = PanelManager.instance.GetTexture("BW_Sound_Btn_s_SD");
		}
	}
	
	private void SetupMusicButton()
	{
		var button = m_musicButton.GetComponent<UIButton>();
		var image = button.transform.Find("Background").GetComponent<UITexture>();
		
		if( !audioManager.enableMusic ) {
			image.mainTexture = PanelManager.instance.GetTexture("BW_Music_Off_s_SD");
		} else {
			image.mainTexture = PanelManager.instance.GetTexture("BW_Music_s_SD");
		}
	}
	
	private void QuitClicked(GameObject sender)
	{
		m_sceneController.OnSinglePlayerQuit();
	}
	
	/// <summary>
	/// Forwards to the click handler with the resume button as the sender, so both overloads resume
	/// the game the same way.
	/// </summary>
	private void ResumeClicked()
	{
		ResumeClicked(m_resumeButton);
	}
	
	private void ResumeClicked(GameObject sender)
	{
		m_sceneController.OnResumeGame();
	}
	#endregion

	#region Aspect Ratio Methods
	/// <summary>
	/// Landscape uses the landscape anchors and scale constant, and any other orientation restores
	/// the default anchors and a scale of 1, so switching back undoes the landscape scaling.
	/// </summary>
	public override void SetLayout(AspectRatio aspect)
	{
		var orientation = aspect.GetOrientation();
		if( orientation == AspectRatio.LANDSCAPE ) {
			m_resumeButton.Anchor(BUTTON_ANCHOR_X_LEFT_LANDSCAPE, 0.025f);
			m_resumeButton.Scale(BUTTON_SCALE_LANDSCAPE, BUTTON_SCALE_LANDSCAPE);
			m_quitButton.Anchor(BUTTON_ANCHOR_X_RIGHT_LANDSCAPE, 0.025f);
			m_quitButton.Scale(BUTTON_SCALE_LANDSCAPE, BUTTON_SCALE_LANDSCAPE);
		} else {
			m_resumeButton.Anchor(BUTTON_ANCHOR_X_LEFT_DEFAULT, 0.025f);
			m_resumeButton.Scale(1f, 1f);
			m_quitButton.Anchor(BUTTON_ANCHOR_X_RIGHT_DEFAULT, 0.025f);
			m_quitButton.Scale(1f, 1f);
		}
	}
	#endregion
}
