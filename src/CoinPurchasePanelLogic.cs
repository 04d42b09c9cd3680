/*
 * Coin store panel with three fixed purchase options. Initialize binds each button's CoinShopItem
 * to a purchasable item looked up by store id and routes every button click through PurchaseCoins.
 * That method shows a popup when purchasing cannot proceed and otherwise passes the item to the
 * currency manager. Activate and Deactivate attach and detach the shared back-button panel, and
 * Update rewrites the gold balance label every frame.
 */
using UnityEngine;
using Holoville.HOTween;
using BellesWar;
using Pelsatia;

public class CoinPurchasePanelLogic : PanelLogicBase
{
    [SerializeField]
    GameObject m_mainBg;
    [SerializeField]
    GameObject m_button1;
    [SerializeField]
    GameObject m_button2;
    [SerializeField]
    GameObject m_button3;
    [SerializeField]
    GameObject m_titleLabel;
    [SerializeField]
    UILabel m_balanceLabel;
    
    CoinShopItem m_shopItem1;
    CoinShopItem m_shopItem2;
    CoinShopItem m_shopItem3;

    GameObject m_backButtonPanel;

    /// <summary>
    /// Read when the component is created; PurchaseCoins treats a null value as purchasing being
    /// unavailable.
    /// </summary>
    CurrencyManager m_currencyManager = CurrencyManager.instance;

    public override void Initialize ()
    {
        base.Initialize ();
        m_shopItem1 = m_button1.GetComponent<CoinShopItem> ();
        m_shopItem2 = m_button2.GetComponent<CoinShopItem> ();
        m_shopItem3 = m_button3.GetComponent<CoinShopItem> ();

        PurchasableItem item1 = PurchaseManager.instance.GetItemById("com.pelsatia.belleswar.currency.opt1");
        m_shopItem1.Initialize (item1);
        PurchasableItem item2 = PurchaseManager.instance.GetItemById("com.pelsatia.belleswar.currency.opt2");
        m_shopItem2.Initialize (item2);
        PurchasableItem item3 = PurchaseManager.instance.GetItemById("com.pelsatia.belleswar.currency.opt3");
        m_shopItem3.Initialize (item3);

        // Button 1, 2 and 3 map to shop items 1, 2 and 3, looked up from the .opt1, .opt2 and
        // .opt3 ids above.
        UIEventListener.Get (m_button1).onClick += OnPurchaseSmall;
        UIEventListener.Get (m_button2).onClick += OnPurchaseMedium;
        UIEventListener.Get (m_button3).onClick += OnPurchaseLarge;
        // Shows the starting balance; Update keeps the label current after this.
        m_balanceLabel.text = m_currencyManager.goldCoinBalance.ToString();
    }

    public override void Activate (PanelActivation reason)
    {
        // Kept so Deactivate can detach the same back-button instance through the ref parameter.
        m_backButtonPanel = Attach ("TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
    }

    public override void Deactivate (PanelDeactivation reason)
    {
        Detach (ref m_backButtonPanel, "TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
    }

    void Update ()
    {
        // Polled every frame instead of waiting for an event, so a balance change appears on the
        // next frame after it happens.
        m_balanceLabel.text = m_currencyManager.goldCoinBalance.ToString();
    }

	public override void SetLayout (AspectRatio aspect)
	{
	}

    void OnPurchaseSmall(GameObject sender)
    {
        PurchaseCoins (m_shopItem1);
    }

    void OnPurchaseMedium(GameObject sender)
    {
        PurchaseCoins (m_shopItem2);
    }

    void OnPurchaseLarge(GameObject sender)
    {
        PurchaseCoins (m_shopItem3);
    }

    void PurchaseCoins(CoinShopItem item)
    {
        // With purchasing disabled or no currency manager, the player sees a network popup with a
        // back button, and no purchase is attempted.
        if ( !PurchaseManager.isPurchasingEnabled || m_currencyManager == null )
        {
            PanelManager.instance.ShowNormalPopup( "Purchase Disabled",
                                                   "Cannot buy coins due to a network problem. Check "
                                                   + "your connection and try again.",
                                                   PopupButtonType.BACK, null );
        }
        else
        {
            m_currencyManager.PurchaseCoins( item );
        }
    }
}
