/*
 * Drives one shop tile for a consumable purchasable item: it shows how many the player holds and
 * the price, pulses its icon on tap and starts a purchase through PurchaseManager. Initialize must
 * run first, because it binds child sprites and labels by index and every public method checks
 * initialized before touching them. OnSelfTap sets purchasePending, and Update turns that into
 * purchaseComplete once PurchaseManager no longer reports a purchase in progress. UpdateEquipped
 * and UpdateCountLabel re-read the count from ProfileManager, so the tint and the count text
 * follow the saved profile value.
 */
using UnityEngine;
using BellesWar;
using Pelsatia;
using System;
using Holoville.HOTween;

public class ConsumableShopItem : ShopItem
{
	public ProfileEnum m_countProfileId;

	private UILabel priceLabel;

	private bool m_purchasePending = false;
	private bool m_purchaseComplete = false;

	private long m_sfxStorePurchase;

	#region ShopItem overrides
	public bool purchasePending {
		get {
			return m_purchasePending;
		}
	}

	public bool purchaseComplete {
		get {
			return m_purchaseComplete;
		}
	}

	/// <summary>
	/// True once m_selfItem is non-null; every public action below returns early with a log line
	/// while it is false.
	/// </summary>
	protected override bool initialized {
		get {
			return m_selfItem != null;
		}
	}

	public override string itemName {
		get {
			return m_selfItem.Id;
		}
	}

	/// <summary>
	/// Returns false and leaves the tile unusable if the base setup fails or the prefab lacks the
	/// expected children. Binding is positional: sprite 1 is pulsed, sprite 0 is tinted and sprite
	/// 2 is hidden; label 0 shows the count and label 1 shows the price.
	/// </summary>
	public bool Initialize(PurchasableItem item, ProfileEnum countProfileId)
	{
		if (!Initialize(item)) {
			return false;
		}

		m_countProfileId = countProfileId;

		//prep tween
		this.singlePulseParm = new TweenParms();
		// With two Yoyo loops, the pulse grows to 188 and then plays back, so the icon returns to
		// where it started.
		this.singlePulseParm.Prop("localScale", new Vector3(188.0f, 188.0f, 1.0f));
		this.singlePulseParm.Loops(2, LoopType.Yoyo);


		m_sprites = base.gameObject.GetComponentsInChildren<UISprite>();

		// At least four sprites are required, because sprites 0 to 2 are indexed later.
		if (m_sprites == null || m_sprites.Length < 4) {
			Debug.Log("ConsumableShopItem|Not in shop without three UI sprites: " + m_selfItem.Id);
			return false;
		} else if (m_sprites.Length > 4) {
			Debug.LogWarning("ConsumableShopItem|More than three UI sprites: " + m_sprites.Length + " " + m_selfItem.Id);
		}

		m_labels = base.gameObject.GetComponentsInChildren<UILabel>();
		if (m_labels == null || m_labels.Length < 2) {
			Debug.Log("ConsumableShopItem|Not in shop without three UI labels: " + m_selfItem.Id);
			return false;
		} else if (m_labels.Length > 2) {
			Debug.LogWarning("ConsumableShopItem|More than three UI labels: " + m_labels.Length + " " + m_selfItem.Id);
		}
		priceLabel = m_labels [1]; 

		m_textures = base.gameObject.GetComponentsInChildren<UITexture>();
		if (m_textures != null && m_textures.Length > 0) {
			Debug.LogWarning("ConsumableShopItem|Not expecting any UI texures: " + m_textures.Length + " " + m_selfItem.Id);
		}

		// Textures are cleared after the check, so this tile never uses m_textures.
		m_textures = null;
		UpdateCountLabel();
		// SetPriceLabel can overwrite this later, for example when a localized price arrives.
		m_labels [1].text = PurchaseManager.GetPurchasePrice(m_selfItem);	// attempt to use localized price already when available
		Debug.Log (m_selfItem.name + ": " + m_labels [1].text);

		return true;
	}

	public void SetPriceLabel(string priceStr) {
		if (!initialized) {
			Debug.Log("ConsumableShopItem|SetPriceLabel|Not initialized!");
			return;
		}
		if (priceLabel != null) {
			this.priceLabel.text = priceStr;
		} else {
			Debug.LogWarning("price label has not been initialized yet!");
		}
	}

	public override string GetItemStatus()
	{
		return "Purchase?";
	}

	public override void OnSelfTap()
	{
		if (!initialized) {
			Debug.Log("ConsumableShopItem|OnSelfTap|Not initialized!");
			return;
		}
		
		// Killing the running tween first stops rapid taps from stacking pulses on the same
		// transform.
		HOTween.Kill(m_sprites[1].transform);
		HOTween.To(m_sprites[1].transform, 0.25f, singlePulseParm);
		
		// Both checks debounce purchases: a new purchase starts only when the previous purchase
		// sound has stopped and no purchase is in progress.
		if (!AudioManager.instance.IsPlaying(m_sfxStorePurchase) && !PurchaseManager.instance.purchaseAlreadyInProgress) {
			PurchaseManager.instance.BeginPurchaseConsumableItem(m_selfItem);
			m_sfxStorePurchase = AudioManager.instance.Play(AudioClipGroupName.SFX_STORE_PURCHASE);
			m_purchasePending = true;
		}
	}

	// Each frame, check on the status of the pending purchase
	void Update()
	{
		// If the manager's flag is already clear on the next frame, the pending purchase is marked
		// complete straight away. purchaseComplete is never reset here.
		if (m_purchasePending && !PurchaseManager.instance.purchaseAlreadyInProgress) {
			m_purchasePending = false;
			m_purchaseComplete = true;
		}
		return;
	}

	private int UpdateCountLabel()
	{
		int count = ProfileManager.instance.GetInt(m_countProfileId);
		// Negative profile values clamp to zero, so -1 shows as "x0".
		count = Mathf.Max(count, 0);
		// -1 means unltd...	iff resolves to zero
		
		m_labels[0].text = string.Format("x{0}", count.ToString());
		return count;
	}

	public void HideCountLabel()
	{
		if (!initialized) {
			Debug.Log("ConsumableShopItem|HideCountLabel|Not initialized!");
			return;
		}
		m_labels [0].text = String.Empty;
		m_labels [1].text = String.Empty;
		// Sprite 2 is made invisible by alpha rather than disabled, so its layout stays in place.
		m_sprites [2].alpha = 0;
	}

	#endregion

	public void UpdateEquipped(bool isEquipped)
	{
		if (!initialized) {
			Debug.Log("ConsumableShopItem|UpdateEquipSprite|Not initialized!");
			return;
		}
		m_isEquipped = isEquipped;
		// The count returned here decides between the red and black tint below.
		int count = UpdateCountLabel();

		if (isEquipped) {
			// Green means equipped, red means owned (count above zero) but not equipped, and black
			// means none left. All tints use half alpha, and MarkAsChanged makes the widget
			// redraw.
			m_sprites[0].color = new Color(0.0f, 1.0f, 0.0f, 0.5f);
			m_sprites[0].MarkAsChanged(); 
		} else if (!isEquipped && count > 0) {
			m_sprites[0].color = new Color(1.0f, 0.0f, 0.0f, 0.5f);
			m_sprites[0].MarkAsChanged(); 
		} else  {
			m_sprites[0].color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
			m_sprites[0].MarkAsChanged(); 
		}
	}
}
