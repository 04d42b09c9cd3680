/*
 * Fills the opponent HUD with the opponent's name and avatar from coreInterface.opponent, finding
 * the label and the portrait under m_hudContainer by child name.
 */
using UnityEngine;

public class OpponentHudPanelLogic : Pelsatia.PanelLogicBase
{
    [SerializeField]
    private GameObject m_hudContainer;

    private UILabel m_opponentNameLabel;
    private UITexture m_opponentImage;
    private GameSceneController m_sceneController;

    public override void Initialize()
    {
        LoadAssetBundleTextures();

        m_sceneController = GameObject.Find("SceneController").GetComponent<GameSceneController>();

        m_opponentNameLabel = m_hudContainer.transform.Find("OpponentNameLabel").GetComponent<UILabel>();
        m_opponentImage = m_hudContainer.transform.Find("OpponentPortraitSprite").GetComponent<UITexture>();

        // When the connection interface is disabled, the plain name is written first, but
        // ShowOpponentProfile below sets the label again in every case.
        if(m_sceneController.interfaces.connect.disabled)
        {
            m_opponentNameLabel.text = coreInterface.opponent.name;
            m_opponentNameLabel.MarkAsChanged();
        }

        ShowOpponentProfile();
    }

    private void ShowOpponentProfile()
    {
        Texture2D texture = Pelsatia.AppManagerBase<AvatarManager>.instance.GetAvatarImageById(coreInterface.opponent.avatarId);

        // The unique name is preferred, with the plain name as the fallback when it is null.
        m_opponentNameLabel.text = coreInterface.opponent.uniqueName != null ? coreInterface.opponent.uniqueName : coreInterface.opponent.name;
        m_opponentNameLabel.MarkAsChanged();

        m_opponentImage.mainTexture = texture;
        m_opponentImage.MarkAsChanged();
    }
}
