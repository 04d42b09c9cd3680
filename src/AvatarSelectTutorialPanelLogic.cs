using UnityEngine;
using Pelsatia;

public class AvatarSelectTutorialPanelLogic : PanelLogicBase
{
    public override void Initialize()
    {
        // Load character select tutorial UI panel
        LoadAssetBundleTextures();
    }

    // Used once a user has swiped enough
    public void EnableButtons(GameObject[] buttons, bool enable)
    {
        foreach(GameObject obj in buttons)
        {
            GamepadUiObject uiObject = obj.GetComponent<GamepadUiObject>();
            if(uiObject != null)
            {
                uiObject.isActive = enable;
            }
        }
    }
}
