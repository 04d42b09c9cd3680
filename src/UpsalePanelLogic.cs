/*
 * Upsell panel with two buttons: the shop button opens the paid version's store page through
 * Application.OpenURL, and the close button returns to the previous panel through
 * PanelManager.Back. Neither button responds until Initialize has wired the click handlers.
 */
using UnityEngine;
using Pelsatia;

public class UpsalePanelLogic : PanelLogicBase
{
    public static string PREFAB_PATH = "Common/UpsalePanel";

    string m_bellesWarUrl
    {
        get { return "https://play.google.com/store/apps/details?id=com.pelsatia.belleswar.paid"; }
    }

    [SerializeField]
    UIButton m_closeButton;

    [SerializeField]
    UIButton m_shopButton;

    public override void Initialize()
    {
        // add ui events
        UIEventListener.Get(m_shopButton.gameObject).onClick = ShopClicked;
        UIEventListener.Get(m_closeButton.gameObject).onClick = CloseClicked;
    }

    void CloseClicked(GameObject sender)
    {
        AppMonoManagerBase<PanelManager>.instance.Back();
    }

    void ShopClicked(GameObject sender)
    {
        Application.OpenURL(m_bellesWarUrl);
    }
}
