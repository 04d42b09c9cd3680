/*
 * Multiplayer pause options panel with sound and music toggle buttons. Initialize finds both
 * buttons by child name, shows textures matching the current audio manager flags, hooks up the
 * click handlers and hides the up and down arrows. Each click flips one flag, refreshes that
 * button's texture and saves the profile.
 */
using UnityEngine;

public class MPPauseOptionsPanelLogic : Pelsatia.PanelLogicBase
{
    [SerializeField]
    private GameObject m_upArrow;
    [SerializeField]
    private GameObject m_downArrow;


    private GameObject m_musicButton;
    private GameObject m_audioButton;

    public override void Initialize()
    {
        LoadAssetBundleTextures();

        // Both children must exist under this panel under these exact names; Find returns null
        // otherwise and the gameObject access throws.
        m_musicButton = transform.Find("MultiMusicButton").gameObject;
        m_audioButton = transform.Find("MultiSoundButton").gameObject;

        SetupAudioButton();
        SetupMusicButton();

        UIEventListener.Get(m_audioButton).onClick = AudioClicked;
        UIEventListener.Get(m_musicButton).onClick = MusicClicked;

        NGUITools.SetActive(m_upArrow,false);
        NGUITools.SetActive(m_downArrow, false);
    }

    void Update()
    {
    }

    void MusicClicked(GameObject sender)
    {
        audioManager.enableMusic = !audioManager.enableMusic;
        SetupMusicButton();
        // The profile is saved after every toggle, once the button texture has been updated.
        ProfileManager.instance.Save();
    }
    
    void AudioClicked(GameObject sender)
    {
        audioManager.enableAudio = !audioManager.enableAudio;
        SetupAudioButton();
        ProfileManager.instance.Save();
    }

    void SetupAudioButton()
    {
        UIButton button = m_audioButton.GetComponent<UIButton>();
        // The sound texture is taken from the Background child or its descendants, while
        // SetupMusicButton takes it from Background itself.
        UITexture t = button.transform.Find("Background").GetComponentInChildren<UITexture>();
        if (!audioManager.enableAudio)
        {
            
            t.mainTexture = Pelsatia.AppMonoManagerBase<Pelsatia.PanelManager>.instance.GetTexture("BW_Sound_Off_Btn_s_SD");
        }
        else
        {
            t.mainTexture = Pelsatia.AppMonoManagerBase<Pelsatia.PanelManager>.instance.GetTexture("BW_Sound_Btn_s_SD");
        }
    }

    void SetupMusicButton()
    {
        UIButton button = m_musicButton.GetComponent<UIButton>();
        UITexture t = button.transform.Find("Background").GetComponent<UITexture>();
        if (!audioManager.enableMusic)
        {
            
            t.mainTexture = Pelsatia.AppMonoManagerBase<Pelsatia.PanelManager>.instance.GetTexture("BW_Music_Off_s_SD");
        }
        else
        {
            t.mainTexture = Pelsatia.AppMonoManagerBase<Pelsatia.PanelManager>.instance.GetTexture("BW_Music_s_SD");
        }
    }
}
