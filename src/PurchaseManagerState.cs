/*
 * What PurchaseManager last did with a store purchase or restore, for the panels that wait on it;
 * a panel sets it back to BASE once it has shown the outcome.
 */


public enum PurchaseManagerState
{
	BASE,
	PURCHASE_SUCCESS,
	PURCHASE_EQUIPPED,
	PURCHASE_RESTORING,
	PURCHASE_RESTORED_SUCCESS,
	PURCHASE_RESTORED_FAILURE,
}
