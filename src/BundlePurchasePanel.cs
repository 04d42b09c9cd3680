/*
 * Popup that shows one item's price. Buy and Back share one handler that picks its action by the
 * clicked object's name. Buy starts a purchase only if the item is not already owned, and both
 * buttons destroy the panel.
 */
using UnityEngine;
using Pelsatia;
using BellesWar;

public class BundlePurchasePanel : MonoBehaviour
{

	PurchasableItem m_item;

	void Awake()
	{
		UIEventListener.Get(transform.Find("Buy").gameObject).onClick += ButtonClicked;
		UIEventListener.Get(transform.Find("Back").gameObject).onClick += ButtonClicked;
	}

	public void SetBundleId(PurchasableItem item)
	{
		m_item = item;

		transform.Find("Coin").GetComponentInChildren<UILabel>().text = PurchaseManager.GetPurchasePrice(item);
	}

	void ButtonClicked(GameObject sender)
	{
		// Renaming the Buy or Back children would stop these cases from matching.
		switch (sender.name)
		{
		case "Buy":

			if (m_item != null)
			{
				if (!AppManagerBase<PurchaseManager>.instance.CharacterIsPurchased(m_item.Id))
				{
					AppManagerBase<PurchaseManager>.instance.BeginPurchase(m_item);
				}
			}
			Destroy(gameObject);
			break;

		case "Back":
			Destroy(gameObject);
			break;
		}
	}
}
