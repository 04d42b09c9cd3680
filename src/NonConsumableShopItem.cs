/*
 * Drives one shop tile for a deck that is bought once with coins: it shows the deck's store image,
 * shows an owned, equipped or price marker, and on tap either equips the deck or asks to buy it.
 * One of the two Initialize overloads must succeed first. It binds the tile's label, its image
 * texture and the "PriceSprite" child, and records the image's starting scale. UpdateDeck caches
 * the equipped, owned and free flags from the deck config. GetItemStatus and OnSelfTap then act on
 * those cached flags, so UpdateDeck should run again after ownership or equipment changes. Coin
 * purchases report back through OnPurchaseSuccess or OnPurchaseFail.
 */
using UnityEngine;
using Pelsatia;
using BellesWar;
using Holoville.HOTween;

public class NonConsumableShopItem : ShopItem {

	private const string PURCHASE_FAIL_TITLE = "Purchased Failed";
	private const string PURCHASE_FAIL_MESSAGE_NONE = "Please try again later.";
	private const string PURCHASE_FAIL_MESSAGE_FUNDS = "Not enough coins. Purchase more?";
	private const string PURCHASE_FAIL_MESSAGE_HYDRA = "Could not complete transaction. Pleas try again later.";

	/// <summary>
	/// Non-null only after a successful Initialize; the initialized property depends on it.
	/// </summary>
	protected DeckManager.Deck m_itemDeck;

	private UITexture m_purchaseStateTexture;

	/// <summary>
	/// Records the image's x scale at setup, so a tap can reset an interrupted pulse before
	/// starting a new one.
	/// </summary>
	private float m_initImgScale;

	private long m_sfxStorePurchase;

	public DeckManager.Deck deck {
		get {
			return m_itemDeck;
		}
	}

	#region ShopItem overrides
	/// <summary>
	/// True once a deck has been assigned by Initialize.
	/// </summary>
	protected override bool initialized {
		get {
			return m_itemDeck != null;
		}
	}

	public override string itemName {
		get {
			return m_itemDeck.config.m_info.m_name;
		}
	}

	/// <summary>
	/// This overload and the CoinPurchasableItem overload run the same steps; only the item type
	/// passed to the base Initialize differs. Setup fails without a label, without a UI texture, or
	/// when the deck has no store image.
	/// </summary>
	public bool Initialize(PurchasableItem item, DeckManager.Deck deck)
	{
		if (!Initialize(item)) {
			return false;
		}

		m_itemDeck = deck;
		DeckConfig.Info config = m_itemDeck.config.m_info;
		Debug.Log("NonConsumableShopItem|default: " + config.m_default);
		Debug.Log("NonConsumableShopItem|payment: " + config.m_purchase.m_payment);

		//prep tween
		this.singlePulseParm = new TweenParms();
		// With two Yoyo loops, the scale goes to 250 and then returns.
		this.singlePulseParm.Prop("localScale", new Vector3(250.0f, 250.0f, 1.0f));
		this.singlePulseParm.Loops(2, LoopType.Yoyo);

		m_labels = base.gameObject.GetComponentsInChildren<UILabel>();

		if (m_labels == null || m_labels.Length == 0) {
			Debug.Log("NonConsumableShopItem|Not in shop without UI label: " + m_itemDeck.config.m_info.m_name);
			return false;
		} else if (m_labels.Length > 1) {
			Debug.LogWarning("NonConsumableShopItem|More than one UI label: " + m_labels.Length + " " + m_itemDeck.config.m_info.m_name);
		}

		m_textures = base.gameObject.GetComponentsInChildren<UITexture>();
		if (m_textures != null && m_textures.Length > 0) {
			if (m_textures.Length > 1) {
				Debug.LogWarning("NonConsumableShopItem|More than one UI texure: " + m_textures.Length + " " + m_itemDeck.config.m_info.m_name);
			}
			// The first texture found receives the deck's store image.
			Texture t = m_itemDeck.data.m_storeImage;
			if (t != null) {
				m_textures[0].mainTexture = t;
				m_textures[0].MarkAsChanged();
				m_initImgScale = m_textures[0].transform.localScale.x;
			} else {
				Debug.Log("NonConsumableShopItem|Not in shop without texture resource: " + m_itemDeck.config.m_info.m_name);
				return false;
			}
		} else {
			Debug.Log("NonConsumableShopItem|Not in shop without UI texture: " + m_itemDeck.config.m_info.m_name);
			return false;
		}

		//find purchase state texture
		m_purchaseStateTexture = this.transform.Find("PriceSprite").GetComponent<UITexture>() as UITexture;
		return true;
	}

	/// <summary>
	/// Takes the same steps as the PurchasableItem overload above, for a coin-priced item.
	/// </summary>
	public bool Initialize(CoinPurchasableItem item, DeckManager.Deck deck)
	{
		if (!Initialize(item)) {
			return false;
		}
		
		m_itemDeck = deck;
		DeckConfig.Info config = m_itemDeck.config.m_info;
		Debug.Log("NonConsumableShopItem|default: " + config.m_default);
		Debug.Log("NonConsumableShopItem|payment: " + config.m_purchase.m_payment);
		
		//prep tween
		this.singlePulseParm = new TweenParms();
		this.singlePulseParm.Prop("localScale", new Vector3(250.0f, 250.0f, 1.0f));
		this.singlePulseParm.Loops(2, LoopType.Yoyo);
		
		m_labels = base.gameObject.GetComponentsInChildren<UILabel>();
		
		if (m_labels == null || m_labels.Length == 0) {
			Debug.Log("NonConsumableShopItem|Not in shop without UI label: " + m_itemDeck.config.m_info.m_name);
			return false;
		} else if (m_labels.Length > 1) {
			Debug.LogWarning("NonConsumableShopItem|More than one UI label: " + m_labels.Length + " " + m_itemDeck.config.m_info.m_name);
		}
		
		m_textures = base.gameObject.GetComponentsInChildren<UITexture>();
		if (m_textures != null && m_textures.Length > 0) {
			if (m_textures.Length > 1) {
				Debug.LogWarning("NonConsumableShopItem|More than one UI texure: " + m_textures.Length + " " + m_itemDeck.config.m_info.m_name);
			}
			Texture t = m_itemDeck.data.m_storeImage;
			if (t != null) {
				m_textures[0].mainTexture = t;
				m_textures[0].MarkAsChanged();
				m_initImgScale = m_textures[0].transform.localScale.x;
			} else {
				Debug.Log("NonConsumableShopItem|Not in shop without texture resource: " + m_itemDeck.config.m_info.m_name);
				return false;
			}
		} else {
			Debug.Log("NonConsumableShopItem|Not in shop without UI texture: " + m_itemDeck.config.m_info.m_name);
			return false;
		}
		
		//find purchase state texture
		m_purchaseStateTexture = this.transform.Find("PriceSprite").GetComponent<UITexture>() as UITexture;
		return true;
	}

	/// <summary>
	/// Refreshes the cached flags and picks the marker texture. Equipped and owned shows the green
	/// check. Owned but not equipped shows the grey check. Not owned and free also shows the grey
	/// check. Not owned and paid shows the coin icon and leaves the label as it was. Equipped but
	/// not owned only logs a warning.
	/// </summary>
	public void UpdateDeck(bool isEquipped)
	{
		if (!initialized) {
			Debug.LogError("NonConsumableShopItem|UpdateEquipSprite|Not initialized!");
			return;
		}
		m_isEquipped = isEquipped;
		// Free is read from the payment type in the deck config; it does not depend on ownership.
		m_isFree = m_itemDeck.config.m_info.m_purchase.m_payment == PurchaseData.Payment.FREE;
		m_isOwned = m_itemDeck.config.m_info.isOwned;

		if (isEquipped && m_isOwned) {
			m_purchaseStateTexture.mainTexture = PanelManager.instance.GetTexture("Green_Check_SD");
			m_labels[0].enabled = false;
		} else if (!isEquipped && m_isOwned) {
			m_purchaseStateTexture.mainTexture = PanelManager.instance.GetTexture("Grey_Check_SD");
			m_labels[0].enabled = false;
		} else if (!isEquipped && !m_isOwned) {
			if (m_isFree) {
				m_purchaseStateTexture.mainTexture = PanelManager.instance.GetTexture("Grey_Check_SD");
				m_labels[0].enabled = false; 
			} else {
				m_purchaseStateTexture.mainTexture = PanelManager.instance.GetTexture("BW_Gold_Coin_SD");
			}
		} else {
			Debug.LogWarning("Unexpected state for equipping ShopItem: " + m_itemDeck.config.m_info.m_name + " isEquipped: " + isEquipped + " m_isOwned: " + m_isOwned);
		}
	}

	/// <summary>
	/// Mirrors the branches in UpdateDeck but reads the cached flags, so it returns "Unknown!" for
	/// equipped-but-not-owned, or before UpdateDeck has run.
	/// </summary>
	public override string GetItemStatus()
	{
		if (m_isEquipped && m_isOwned) {
			return "Equipped";
		} else if (!m_isEquipped && m_isOwned) {
			return "Owned";
		} else if (!m_isEquipped && !m_isOwned) {
			if (m_isFree) {
				return "Available";
			} else {
				return "Purchase?";
			}
		}
		return "Unknown!";
	}

	/// <summary>
	/// Only one specific item id triggers extra work: it stores a profile flag of 1 and saves the
	/// profile. It then looks up an achievement by id and the avatar tied to it, and sets that
	/// avatar on the account. Every other id does nothing.
	/// </summary>
	private void OnPurchaseSuccess(CoinPurchasableItem item)
	{
		switch (item.m_id) {
			case "com.pelsatia.belleswar.deck.elvira":
				ProfileManager.instance.SetInt(ProfileEnum.ELVIRA_ACHIEVEMENT, 1);
				ProfileManager.instance.Save();

				Achievement elviraAchievement = AchievementManager.instance.GetAchievementByID("elvira-deck");
				AvatarItem elvAvatar = AvatarManager.instance.GetAvatarByAchievement(elviraAchievement.m_ID);
				AccountManager.instance.SetAvatarId(elvAvatar.id);
				break;
			default:
				break;
		}
	}

	private void OnPurchaseFail(CoinPurchasableItem item, CoinPurchaseFailReason reason)
	{
		// Not enough funds offers a path to buy coins. NONE and any unlisted reason both fall
		// through to the generic retry message.
		switch (reason) {
			case CoinPurchaseFailReason.NOT_ENOUGH_FUNDS:
				// Pressing OK pushes the coin purchase popup. Decline has no callback, so that
				// popup simply closes.
				PanelManager.instance.ShowNormalPopup(PURCHASE_FAIL_TITLE, PURCHASE_FAIL_MESSAGE_FUNDS, PopupButtonType.OK, (PopupActionButton button) => {
					PanelManager.instance.Push("PurchaseCoinsPopup", true);
				}, PopupButtonType.DECLINE, null);
				break;
			case CoinPurchaseFailReason.HYDRA:
				PanelManager.instance.ShowNormalPopup(PURCHASE_FAIL_TITLE, PURCHASE_FAIL_MESSAGE_HYDRA, PopupButtonType.OK, null);
				break;
			case CoinPurchaseFailReason.NONE:
			default:
				PanelManager.instance.ShowNormalPopup(PURCHASE_FAIL_TITLE, PURCHASE_FAIL_MESSAGE_NONE, PopupButtonType.OK, null);
				break;
		}
		return;
	}
	
	public override void OnSelfTap()
	{
		if (!initialized) {
			Debug.LogError("NonConsumableShopItem|OnSelfTap|Not initialized!");
			return;
		}

		// The running tween is stopped and the scale is set back to its recorded value. Without
		// this, a tap during a pulse would start from an enlarged scale and leave the image
		// bigger.
		HOTween.Kill(m_textures[0].transform);
		m_textures[0].transform.localScale = new Vector3(m_initImgScale, m_initImgScale, 1);
		HOTween.To(m_textures[0].transform, 0.25f, this.singlePulseParm);

		Debug.Log("OnSelfTap: " + m_itemDeck.config.m_info.m_name + " x: " + this.transform.position.x + " y: " + this.transform.position.y);

		// Owned or free decks are equipped straight away. Anything else goes through a
		// confirmation popup, and the purchase starts only if the player accepts.
		if (m_isOwned || m_isFree) {	// use
			DeckManager.instance.EquipDeck(m_itemDeck);
		} else if (!AudioManager.instance.IsPlaying(m_sfxStorePurchase)) {	// purchase
			PanelManager.instance.ShowNormalPopup("Purchase Item?", "Do you want to spend coins to purchase this item?", PopupButtonType.ACCEPT, (PopupActionButton button) => {
				// The purchase sound starts with the purchase. Until it stops, further taps on an
				// unowned deck open no new popup.
				PurchaseManager.instance.BeginCoinPurchase(m_selfCoinItem, OnPurchaseSuccess, OnPurchaseFail);
				m_sfxStorePurchase = AudioManager.instance.Play(AudioClipGroupName.SFX_STORE_PURCHASE);
			}, PopupButtonType.DECLINE, null);
		}
	}
	#endregion
}
