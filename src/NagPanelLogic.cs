/*
 * Offers a consumable for sale on the results screen and leaves the scene once it is bought.
 * Initialize finds the scene controller, attaches a back panel and builds the shop item. Update
 * polls the item's purchaseComplete flag every frame; the first time it is true, it detaches the
 * back panel, starts the fade and stops the music.
 */
using UnityEngine;

using Pelsatia;
///*****************************///
///NagPanelLogic class

///Offers a consumable item for purchase before leaving
///the results scene, and leaves once it has been bought

public class NagPanelLogic: PanelLogicBase
{
	UILabel nagItemDescriptionLabel;
	ResultsSceneController m_sceneController;
	ConsumableShopItem m_DualBoost;
	/// <summary>
	/// Latches so the leave sequence runs only once, even if purchaseComplete is still true on
	/// later frames.
	/// </summary>
	bool m_OnbackCalled;
	GameObject m_nagPanel;
	
	public override void Initialize()
	{
		m_sceneController = GameObject.Find("SceneController").GetComponent<ResultsSceneController>();
		nagItemDescriptionLabel = transform.Find("DescriptionLabel").GetComponent<UILabel>();
		
		m_nagPanel = this.Attach("ResultsScene/NagBackPanel",UIAnchor.Side.Center);
		GenerateItem();
	}
	
	
	//Generates the Item that the user needs to buy
	private void GenerateItem()
	{
		PurchasableItem[] purchasableItems = AppManagerBase<PurchaseManager>.instance.GetConsumablePurchasableItems();
		// Every consumable with a matching powerup gets its own instance at the same position, and
		// m_DualBoost and the description end up holding the last match. With no match, nothing is
		// built and Update never triggers the leave sequence.
		for(int i = 0, count= purchasableItems.GetLength(0); i < count; i++)
		{
			PurchasableItem item = purchasableItems[i];
			PowerupWeaponItem powerupWeapon= WeaponItemManager.instance.GetPowerupByStoreId(item.Id);
			if(powerupWeapon != null)
			{
				GameObject itemObject = Instantiate(Resources.Load("Prefabs/ConsumableShopItem")) as GameObject;
				ConsumableShopItem consumableShopItem = itemObject.GetComponentInChildren<ConsumableShopItem>();
				m_DualBoost = consumableShopItem;
				// update the display icon and basic state information
				consumableShopItem.Initialize(purchasableItems[i],powerupWeapon.m_countProfileId);
				consumableShopItem.UpdateEquipped(false);
				consumableShopItem.HideCountLabel();
				
				// now position
				itemObject.transform.parent = this.transform;
				// The item sits 150 units above the panel origin and slightly in front (z -1), at
				// twice the panel's own local scale.
				itemObject.transform.localPosition = new Vector3(0f, 150f, -1f);
				itemObject.transform.localScale = 2f * this.transform.localScale;
				//Set Description
				nagItemDescriptionLabel.text = consumableShopItem.GetSelfItem().description;
				consumableShopItem.SetPriceLabel(PurchaseManager.GetPurchasePrice(consumableShopItem.GetSelfItem()));
			}
			
		}
	}
	
	void Update()
	{
		if(m_DualBoost != null && m_DualBoost.purchaseComplete && !m_OnbackCalled)
		{
			m_OnbackCalled = true;
			OnBack();
		}
	}
	
	// go back
    void OnBack()
	{
		if(coreInterface.isReplay)
		{
			OnReplayGame();
		}
		else
		{
			OnEndGame();	
		}
	}
		
    void OnEndGame()
	{
		Detach(ref m_nagPanel,"ResultsScene/NagBackPanel",UIAnchor.Side.Center);
		m_sceneController.StartFade();
		m_sceneController.StopMusic();
	}
	
	void OnReplayGame()
	{
		Detach(ref m_nagPanel,"ResultsScene/NagBackPanel",UIAnchor.Side.Center);
		m_sceneController.StartFade();
		m_sceneController.StopMusic();
	}
	
	public override void Uninitialize ()
	{
		Detach(ref m_nagPanel,"ResultsScene/NagBackPanel",UIAnchor.Side.Center);
	}
}
