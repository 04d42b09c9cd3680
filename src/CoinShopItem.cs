/*
 * Shop entry for a purchasable coin pack; it copies the item's description into the denomination
 * label and its localized price into the price label.
 */
using Pelsatia;
using UnityEngine;

public class CoinShopItem : ShopItem
{
    [SerializeField]
    private UILabel m_denomination;
    [SerializeField]
    private UILabel m_realPrice;

    public CoinShopItem() { }

    /// <summary>
    /// Returns false on both paths; a null item only logs an error and leaves the labels unchanged.
    /// </summary>
    public bool Initialize(PurchasableItem item)
    {
        if (item == null)
        {
            Debug.LogError("Coin data failed to initialize!");
        }
        else
        {
            base.Initialize(item);
            m_denomination.text = item.description;
            m_realPrice.text = item.localizedPriceString;
        }
        return false;
    }

    public override void OnSelfTap() { }

    public override string GetItemStatus() { return string.Empty; }

    /// <summary>
    /// Reports false regardless of what Initialize did.
    /// </summary>
    protected override bool initialized
    {
        get { return false; }
    }

    public override string itemName
    {
        get { return string.Empty; }
    }
}
