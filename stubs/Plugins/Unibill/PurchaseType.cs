// Stand-in for Unibill's PurchaseType: whether an item is used up, owned for good, or a subscription.
public enum PurchaseType
{
	Consumable,
	NonConsumable,
	Subscription
}
