// Stand-in for Unibill's PurchasableItem: one item of the inventory (Resources unibillInventory.json).
public class PurchasableItem
{
	internal PurchasableItem(string id, string name, string description, PurchaseType purchaseType, string localizedPriceString)
	{
		Id = id;
		this.name = name;
		this.description = description;
		PurchaseType = purchaseType;
		this.localizedPriceString = localizedPriceString;
	}

	public string Id { get; private set; }
	public string name { get; private set; }
	public string description { get; private set; }
	public PurchaseType PurchaseType { get; private set; }
	public string localizedPriceString { get; private set; }

	public override string ToString()
	{
		return Id;
	}
}
