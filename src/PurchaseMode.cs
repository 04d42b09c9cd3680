/*
 * How a coin purchase pays out (CoinPurchasableItem.m_mode): UNLOCK sets the item's profile flag
 * (owned once), REFILL sets its profile count back to the item's maximum.
 */


public enum PurchaseMode
{
	UNLOCK,
	REFILL,
}
