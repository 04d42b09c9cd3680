/*
 * The shop. Initialize fills the deck grid with one copy of the deck item template per deck the
 * store shows (tapping a deck equips it, or buys it for coins first), attaches the back-button
 * panel and the power-up shop button panel, and wires the coins button to the coin purchase popup.
 * The coin balance and the decks' equip marks follow the profile. When the main menu found
 * purchasing unavailable it sets showShopError, and the panel tells the player once on opening.
 */
using System.Collections.Generic;
using UnityEngine;
using Pelsatia;
using BellesWar;

public class StorePanelLogic : PanelLogicBase
{
	public static bool showShopError = false;

	public static string prefabPath { get { return "TitleScene/StorePanel"; } }

	private const string POWERUP_PANEL_PATH = "TitleScene/ShopButtonPanel";
	private const string COIN_PURCHASE_PATH = "PurchaseCoinsPopup";

	[SerializeField] private NonConsumableShopItem m_deckItemTemplate;
	[SerializeField] private UIGrid m_deckGrid;
	[SerializeField] private UIButton m_coinsButton;
	[SerializeField] private UILabel m_balanceLabel;

	private GameObject m_backButtonPanel;
	private GameObject m_powerupPanel;
	private List<NonConsumableShopItem> m_deckItems = new List<NonConsumableShopItem>();

	public override void Initialize()
	{
		m_backButtonPanel = Attach("TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
		m_powerupPanel = Attach(POWERUP_PANEL_PATH, UIAnchor.Side.BottomRight);

		UIEventListener.Get(m_coinsButton.gameObject).onClick = CoinsClicked;

		CoinPurchasablesConfig coinItems = AppManagerBase<ConfigManager>.instance.GetConfig<CoinPurchasablesConfig>(CoinPurchasablesConfig.AssetInfo());
		foreach (DeckManager.Deck deck in AppManagerBase<DeckManager>.instance.GetDecks())
		{
			if (deck == null || !deck.config.m_info.isVisibleInStore)
			{
				continue;
			}

			string storeId = deck.config.m_info.m_purchase.GetPlatform(AppManager.currentPlatform).m_storeId;
			CoinPurchasableItem coinItem = null;
			if (coinItems != null)
			{
				foreach (CoinPurchasableItem item in coinItems.m_items)
				{
					if (item.m_id == storeId)
					{
						coinItem = item;
						break;
					}
				}
			}

			GameObject itemObject = NGUITools.AddChild(m_deckGrid.gameObject, m_deckItemTemplate.gameObject);
			itemObject.name = deck.config.m_info.m_name;
			NonConsumableShopItem shopItem = itemObject.GetComponent<NonConsumableShopItem>();
			if (shopItem.Initialize(coinItem, deck))
			{
				itemObject.GetComponentInChildren<UILabel>().text = PurchaseManager.GetPurchasePrice(coinItem);
				UIEventListener.Get(itemObject).onClick = DeckClicked;
				m_deckItems.Add(shopItem);
			}
			else
			{
				NGUITools.Destroy(itemObject);
			}
		}
		NGUITools.SetActive(m_deckItemTemplate.gameObject, false);
		m_deckGrid.Reposition();

		AppManagerBase<DeckManager>.instance.DeckEquipped += OnDeckEquipped;
		RefreshDecks();
	}

	public override void Activate(PanelActivation reason)
	{
		if (showShopError)
		{
			showShopError = false;
			StringConfig strings = AppManagerBase<ConfigManager>.instance.m_stringData;
			PanelManager.instance.ShowNormalPopup(strings.m_storeNotConnectedTitleText, strings.m_storeNotConnectedDialogueText, PopupButtonType.OK, null);
		}
		RefreshDecks();
	}

	public override void Enable(PanelEnabling reason)
	{
		// a coin purchase is recorded in the profile after its popups are gone: the marks follow on the next frame
		Invoke("RefreshDecks", 0f);
	}

	public override void Uninitialize()
	{
		AppManagerBase<DeckManager>.instance.DeckEquipped -= OnDeckEquipped;
		Detach(ref m_powerupPanel, POWERUP_PANEL_PATH, UIAnchor.Side.BottomRight);
		Detach(ref m_backButtonPanel, "TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
	}

	private void Update()
	{
		m_balanceLabel.text = AppManagerBase<CurrencyManager>.instance.goldCoinBalance.ToString();
	}

	private void RefreshDecks()
	{
		DeckManager.Deck current = AppManagerBase<DeckManager>.instance.currentDeck;
		foreach (NonConsumableShopItem item in m_deckItems)
		{
			item.UpdateDeck(item.deck == current);
		}
	}

	private void OnDeckEquipped(DeckManager.Deck deck)
	{
		RefreshDecks();
	}

	private void DeckClicked(GameObject sender)
	{
		if (isPanelEnabled)
		{
			RefreshDecks();	// the items clear their state on their first frame
			sender.GetComponent<NonConsumableShopItem>().OnSelfTap();
		}
	}

	private void CoinsClicked(GameObject sender)
	{
		PanelManager.instance.Push(COIN_PURCHASE_PATH, true);
	}
}
