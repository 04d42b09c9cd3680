/*
 * Fills the player HUD with the account's unique name and avatar, finding the label and the
 * portrait under m_hudContainer by child name.
 */
using UnityEngine;

public class PlayerHudPanelLogic : Pelsatia.PanelLogicBase
{
    [SerializeField]
    private GameObject m_hudContainer;

    private UILabel m_playerNameLabel;
    private UITexture m_playerImage;
    private GameSceneController m_sceneController;

    public override void Initialize()
    {
        LoadAssetBundleTextures();

        m_sceneController = GameObject.Find("SceneController").GetComponent<GameSceneController>();

        m_playerNameLabel = m_hudContainer.transform.Find("PlayerNameLabel").GetComponent<UILabel>();
        m_playerImage = m_hudContainer.transform.Find("PlayerPortraitSprite").GetComponent<UITexture>();

        // This branch writes the same text that ShowPlayerProfile writes just after, so the label
        // ends up the same whether or not the connection interface is disabled.
        if(m_sceneController.interfaces.connect.disabled)
        {
            m_playerNameLabel.text = AccountManager.instance.CheckHydraUniqueNameSet() ? AccountManager.instance.GetHydraUniqueName(false) : "Player";
            m_playerNameLabel.MarkAsChanged();
        }

        ShowPlayerProfile();
    }

    private void ShowPlayerProfile()
    {
        Texture2D texture = Pelsatia.AppManagerBase<AvatarManager>.instance.GetAvatarImageById(AccountManager.instance.avatarId);

        // When the account has no unique name set, the label reads Player.
        m_playerNameLabel.text = AccountManager.instance.CheckHydraUniqueNameSet() ? AccountManager.instance.GetHydraUniqueName(false) : "Player";
        m_playerNameLabel.MarkAsChanged();

        m_playerImage.mainTexture = texture;
        m_playerImage.MarkAsChanged();
    }
}
