using Pelsatia;
using UnityEngine;

/// <summary>
/// The panel logic used for the display of the iTunes pricing / label when the player has ran out of badges.
/// 
/// Resources/Scene/TitleScene/BottomRightOOBPanel
/// </summary>
public class OutOfBadgesButtonPanelLogic : PanelLogicBase {

	private const string BADGE_REFILL_ID = "com.pelsatia.belleswar.lives.badgerefill";
	
	[SerializeField] private GameObject m_container;
	[SerializeField] private GameObject m_buyButton;

	private GameObject m_buyTextPanel;
	
	[SerializeField] private UILabel m_coinCost;

	/// <summary>
	/// Initialize this instance of the panel logic.
	/// </summary>
	public override void Initialize()
    {
		this.LoadAssetBundleTextures();
		
		CoinPurchasablesConfig config = ConfigManager.instance.GetConfig<CoinPurchasablesConfig>(CoinPurchasablesConfig.AssetInfo());
		if (config != null)
		{
			m_coinCost.text = config.GetItemById(BADGE_REFILL_ID).m_price.ToString();
		}
		
		UIEventListener.Get(this.m_buyButton.gameObject).onClick = this.BuyClicked;
	}
	
	private void BuyClicked(GameObject sender)
	{
		PurchaseManager.instance.BeginBadgeRefillPurchase();
	}

	/// <summary>
	/// Sets the layout by the given aspect ratio for this panel, prepared for the screen reset event.
	/// </summary>
	/// <param name="aspect">
	/// A <see cref="AspectRatio"/> which determines if the layout will be done for portrait or landscape.
	/// </param>
	public override void SetLayout(AspectRatio aspect)
    {
		AspectRatio orientation = aspect.GetOrientation();
		
	    if (orientation == AspectRatio.LANDSCAPE)
        {
			this.m_container.gameObject.Scale(BUTTON_SCALE_LANDSCAPE, BUTTON_SCALE_LANDSCAPE);
		}
		else
        {
			this.m_container.gameObject.Scale(1f, 1f);
		}
	}
}
