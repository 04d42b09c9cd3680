/*
 * Shows an ad panel whose two buttons either open the store panel or leave through the panel
 * manager, and lays out its background, title, buttons and text for the screen orientation.
 * Initialize wires the clicks, and SetLayout picks one of two fixed layouts.
 */
using UnityEngine;

using Pelsatia;

/// <summary>
/// 広告パネルクラス
/// </summary>
public class ElviraAdPanelLogic : PanelLogicBase {
    [SerializeField]
    GameObject m_paperBg = null;       // 背景

    [SerializeField]
    GameObject m_cancelButton = null;  // キャンセルボタン

    [SerializeField]
    GameObject m_buyButton = null;     // ショップへ移動ボタン

    [SerializeField]
    GameObject m_titleGroup = null;    // タイトルグループ

    [SerializeField]
    UILabel m_adTextLabel;             // メッセージ

    /// <summary>
    /// 初期化
    /// </summary>
    public override void Initialize() {
        base.Initialize();
        // Handlers are added with += rather than replaced, so each call to Initialize adds one
        // more handler per button.
        UIEventListener.Get(m_buyButton).onClick += GoToShop;
        UIEventListener.Get(m_cancelButton).onClick += Cancel;
    }
    

    /// <summary>
    /// ショップに飛ばす
    /// </summary>
    /// <param name="sender"></param>
    void GoToShop(GameObject sender) {
        PanelManager.instance.Push("TitleScene/StorePanel", UIAnchor.Side.Center, true);
    }


    /// <summary>
    /// 戻る
    /// </summary>
    /// <param name="sender"></param>
    void Cancel(GameObject sender) {
        PanelManager.instance.Back();
    }


    /// <summary>
    /// アスペクト比による切り替え
    /// </summary>
    /// <param name="aspect"></param>
    public override void SetLayout(AspectRatio aspect) {
        // Any orientation other than landscape, including unexpected values, falls through to the
        // portrait layout.
        switch (aspect.GetOrientation()) {
            case AspectRatio.LANDSCAPE:
                m_paperBg.Rotate(90);
                // From 543x700 to 706x912 keeps nearly the same proportions (about 0.776 vs 0.774)
                // while the background is turned a quarter turn.
                m_paperBg.Scale(706f, 912f);
                m_titleGroup.Scale(BUTTON_SCALE_LANDSCAPE, BUTTON_SCALE_LANDSCAPE);
                m_buyButton.Scale(BUTTON_SCALE_LANDSCAPE, BUTTON_SCALE_LANDSCAPE);
                m_cancelButton.Scale(BUTTON_SCALE_LANDSCAPE, BUTTON_SCALE_LANDSCAPE);
                // Buttons sit 440 apart instead of 300 and slightly lower than in portrait.
                m_buyButton.Position(220, -340);
                m_cancelButton.Position(-220, -340);
                m_adTextLabel.lineWidth = 720;
                break;

            case AspectRatio.PORTRAIT:
            default:
                m_paperBg.Rotate(0);
                m_paperBg.Scale(543f, 700f);
                m_titleGroup.Scale(1, 1);
                m_buyButton.Scale(1, 1);
                m_cancelButton.Scale(1, 1);
                m_buyButton.Position(150, -320);
                m_cancelButton.Position(-150, -320);
                m_adTextLabel.lineWidth = 400;
                break;
        }
    }
}
