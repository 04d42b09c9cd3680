/*
 * Tutorial panel whose Initialize only loads its asset-bundle textures.
 */
using UnityEngine;

public class RightTutorialPanelLogic : Pelsatia.PanelLogicBase
{
    public override void Initialize()
    {
        LoadAssetBundleTextures();
    }

    public override void Uninitialize()
    {
    }
}
