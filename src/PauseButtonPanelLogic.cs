/*
 * Panel holding the pause button; a click finds the scene controller by object name and asks it
 * for a single-player pause.
 */
using UnityEngine;

public class PauseButtonPanelLogic : Pelsatia.PanelLogicBase
{
    private GameObject m_pauseButton;

    [SerializeField]
    private GameObject m_pauseButtonContainer;
    
    public override void Initialize()
    {
        LoadAssetBundleTextures();

        m_pauseButton = m_pauseButtonContainer.transform.Find("PauseButton").gameObject;
        UIEventListener.Get(m_pauseButton).onClick = PauseClicked;

        SetupUi();
    }

    void SetupUi()
    {

    }

    void Update()
    {
    }

    void PauseClicked(GameObject sender)
    {
        // The controller is looked up on each click rather than cached at Initialize.
        GameObject sceneController = GameObject.Find("SceneController");

        GameSceneController controller = sceneController.GetComponent<GameSceneController>();

        controller.OnSinglePlayerPause();
    }
}
