/*
 * Drives one selectable avatar tile. Awake looks up child widgets by fixed names, and the Display
 * methods then show or hide each overlay by setting its alpha to 1 or 0, leaving its GameObject
 * active. Reset makes every overlay visible again and clears the item and portrait. DisableAll
 * hides the whole tile, and a click is passed on to Clicked with the tile's GameObject.
 */
using System;
using UnityEngine;
using Pelsatia;

public class AvatarSelectButton : MonoBehaviour
{
	public int index;
	public AvatarItem avatarItem;

	UITexture m_portrait;
	UITexture m_lock;
	UITexture m_lockBG;
	UITexture m_check;
	UITexture m_priceBG;
	UILabel m_priceLabel;
	UITexture m_info;


	public event Action<GameObject> Clicked;
	void Awake()
	{
		m_portrait = transform.Find("Portrait").GetComponent<UITexture>();
		m_lockBG = transform.Find("Lock_BG").GetComponent<UITexture>();
		m_lock = transform.Find("Lock").GetComponent<UITexture>();
		m_check = transform.Find("Check").GetComponent<UITexture>();
		m_info = transform.Find("Info").GetComponent<UITexture>();
		// The Price child holds both the background texture and the label, so each is fetched with
		// GetComponentInChildren.
		m_priceBG = transform.Find("Price").GetComponentInChildren<UITexture>();
		m_priceLabel = transform.Find("Price").GetComponentInChildren<UILabel>();
	}

	public void Reset()
	{
		avatarItem = null;
		gameObject.SetActive(true);
		DisplayCheck(true);
		DisplayLock(true);
		DisplayPrice(true);
		m_portrait.mainTexture = null;
	}

	public void DisplayLock(bool display) {
		m_lock.alpha = display ? 1 : 0;
		m_lockBG.alpha = display ? 1 : 0;
	}

	public void DisplayPrice(bool display, string item = null) {
		m_priceBG.alpha = display ? 1 : 0;
		m_priceLabel.alpha = display ? 1 : 0;

		if (item != null) {
			PurchasableItem p;
			// The return value is ignored; the call is made only to fill p through the out
			// parameter, which then supplies the price text.
			AppManagerBase<PurchaseManager>.instance.CharacterIsPurchased(item, out p);
			m_priceLabel.text = PurchaseManager.GetPurchasePrice(p);
		}
	}

	public void DisplayCheck(bool display) {
		m_check.alpha = display ? 1 : 0;
	}

	public void DisplayInfo(bool display) {
		m_info.alpha = display ? 1 : 0;
	}

	public void SetImage(Texture image)
	{
		m_portrait.mainTexture = image;
	}

	public void DisableAll()
	{
		gameObject.SetActive(false);
	}

	void OnClick()
	{
		// Clicked is invoked directly, so a subscriber must be attached before the first click.
		Clicked(gameObject);
	}

}
