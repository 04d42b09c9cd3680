/// <summary>
/// Coin purchase fail reason.
/// </summary>
public enum CoinPurchaseFailReason
{
	/// <summary>
	/// NONE is zero, so an unassigned reason reads as NONE.
	/// </summary>
	NONE,
	NOT_ENOUGH_FUNDS,
	HYDRA,
}
