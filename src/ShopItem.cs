/*
 * Base for shop entries that hold either a store item or a coin item and can dim or restore their
 * sprites. Subclasses supply initialized, call one Initialize overload to bind the item, and must
 * fill m_sprites before InitializeView records each sprite's color for SetEnabled to restore
 * later.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using Pelsatia;
using UnityEngine;

public abstract class ShopItem : MonoBehaviour
{
	protected const string SHOP_IMAGE_RESOURCE_ROOT = "Textures/ShopIcons/";

	protected PurchasableItem m_selfItem;
	protected CoinPurchasableItem m_selfCoinItem;
	protected UISprite[] m_sprites;
	protected UILabel[] m_labels;
	protected UITexture[] m_textures;

	protected bool m_isEquipped, m_isFree, m_isOwned;
	
	protected TweenParms singlePulseParm;
	private Dictionary<UISprite, Color> m_spriteColors;

	protected abstract bool initialized { get; }
	public abstract string itemName { get; }

	public abstract void OnSelfTap();
	public abstract string GetItemStatus();
	
	protected ShopItem() {
	}
	
	private void Start() {
		m_isEquipped = false;
		m_isFree = false;
		m_isOwned = false;
	}

	/// <summary>
	/// Binding is refused once initialized is true, so a second call returns false and keeps the
	/// first item.
	/// </summary>
	protected bool Initialize(PurchasableItem item) {
		if(initialized) {
			Debug.Log("ShopItem|Initialize|Already initialized!");
			return false;
		}

		m_selfItem = item;
		m_isEquipped = false;
		m_isFree = false;
		m_isOwned = false;

		return true;
	}

	protected bool Initialize(CoinPurchasableItem item) {
		if(initialized) {
			Debug.Log("ShopItem|Initialize|Already initialized!");
			return false;
		}

		m_selfCoinItem = item;
		m_isEquipped = false;
		m_isFree = false;
		m_isOwned = false;

		return true;
	}
	
	protected virtual bool InitializeView() {
		m_spriteColors = new Dictionary<UISprite, Color>();
		foreach(UISprite sprite in m_sprites) {
			m_spriteColors.Add(sprite, sprite.color);
		}

		return true;
	}

	public virtual void SetEnabled(bool isEnabled) {
		foreach(UISprite sprite in m_sprites) {
			if(isEnabled) {
				sprite.color = m_spriteColors[sprite];
			} else {
				// Disabled sprites get a fixed dark gray. Enabling restores the color captured by
				// InitializeView, so SetEnabled needs InitializeView to have run, and it also
				// needs a UIButtonMessage on this object.
				sprite.color = new Color(0.3f, 0.3f, 0.3f, 1.0f);
			}
			sprite.Update();
		}

		GetComponent<UIButtonMessage>().enabled = isEnabled;
	}

	public CoinPurchasableItem GetSelfCoinItem() {
		return m_selfCoinItem;
	}

	public PurchasableItem GetSelfItem() {
		return m_selfItem;
	}
}
