/*
 * Sets the avatar tutorial's hint text on initialization and can turn off gamepad focus on given
 * buttons.
 */
using UnityEngine;
using Pelsatia;

public class SPLobbyTutorialPanelLogic : PanelLogicBase
{
    [SerializeField]
    private UILabel m_tutorialText;

    public override void Initialize()
    {
        LoadAssetBundleTextures ();

        m_tutorialText.text = "Tap the image to choose\nan avatar";
    }

    public void DisableButtons( GameObject[] disabledButtons )
    {
        // Objects without a GamepadUiObject component are skipped.
        foreach( GameObject button in disabledButtons )
        {
            var btn = button.GetComponent<GamepadUiObject>();
            if(btn != null)
            {
                btn.isActive = false;
            }
        }
    }
}
