using UnityEngine;
using Pelsatia;

public class PurchaseCompleteButton : MonoBehaviour
{
	private void OnClick()
	{
		// hide screen and destroy ui
		AppManagerBase<PurchaseManager>.instance.CompletePurchase();
	}
}
