/*
 * Tutorial panel whose Initialize only loads its asset-bundle textures.
 */
using UnityEngine;

public class LeftTutorialPanelLogic : Pelsatia.PanelLogicBase
{
    public override void Initialize()
    {
        LoadAssetBundleTextures();
    }

    public override void Uninitialize()
    {
    }
}
