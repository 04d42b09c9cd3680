using UnityEngine;
using Pelsatia;

public class PurchaseCancelButton : MonoBehaviour
{
	private void OnClick()
	{
		// hide screen and destroy ui
		AppManagerBase<PurchaseManager>.instance.DeclinePurchase();
	}
}
