/*
 * Wraps the Unibill store for real-money purchases and CurrencyManager for coin purchases, and
 * tracks a purchase state that UI code reads through GetCurrentState. Initialize schedules
 * WaitForInitialization, which hooks the Unibiller events and starts Unibill. UniBillReadyEvent
 * then sets the ready flag and builds the item arrays and id lookup that the query methods read. A
 * store purchase starts in BeginPurchase or BeginPurchaseConsumableItem, which set the in-progress
 * flag, and ends in the Unibill success, cancel or failure handler, which clear it and route
 * through HandlePurchaseResult. Coin purchases bypass Unibill and report through the
 * onCoinPurchase events, which each begin method replaces.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using Holoville.HOTween;

using Pelsatia;
using BellesWar;

public class PurchaseManager : AppManagerBase<PurchaseManager>
{
	#region DEBUG

	private const DebugFilter.Level DEBUG_LEVEL = DebugFilter.Level.REPORT;
	private const DebugFilter.Detail DEBUG_DETAIL = DebugFilter.Detail.DETAIL;
	private const DebugFilter.Output DEBUG_OUTPUT = DebugFilter.Output.UI_LOG;

	#endregion DEBUG

	#region CONSTANTS

	private const string PURCHASE_FAIL_TITLE = "Purchased Failed";

	private const string PURCHASE_FAIL_MESSAGE_NONE = "Please try again later.";

	private const string PURCHASE_FAIL_MESSAGE_FUNDS = "Not enough coins. Purchase more?";

	private const string PURCHASE_FAIL_MESSAGE_HYDRA = "Could not complete transaction. Pleas try again later.";

	/// <summary>
	/// Passed to CoroutineManager.AddCoroutineCallback as the timeout for WaitForInitialization.
	/// </summary>
	private const int UNIBILL_TIMEOUT = 5000;
	/// <summary>
	/// Both GetPurchasePrice overloads return this when no price is known; ParseIntegerPrice treats
	/// it like an empty string and yields 0.
	/// </summary>
	private const string INVALID_PRICE_STRING = "N/A";

	#endregion CONSTANTS

	private PurchasableItem[] m_allPurchasableItems;
	/// <summary>
	/// Maps each item Id to its item. PopulateShopItems builds it, and GetItemAndPurchasesById and
	/// CharacterIsPurchased read it, so those methods depend on initialization having run first.
	/// </summary>
	private Dictionary<string, PurchasableItem> m_allPurchasableLookup;
	private PurchasableItem[] m_consumablePurchasableItems;
	private PurchasableItem[] m_nonConsumablePurchasableItems;
	/// <summary>
	/// EquipPurchaseDeck equips this item. Either BeginPurchase overload sets it, and
	/// PopulateShopItems sets it to the first store item; BeginPurchaseConsumableItem leaves it
	/// alone.
	/// </summary>
	private PurchasableItem m_currentItem;

	/// <summary>
	/// Fetched once when this manager is constructed; CompleteCoinPurchase spends coins through it.
	/// </summary>
	private CurrencyManager m_currencyManager = AppManagerBase<CurrencyManager>.instance;
	private CoinPurchasablesConfig m_coinPurchasableConfig;

	/// <summary>
	/// Purchase flow state exposed through GetCurrentState and SetCurrentState; the Unibill
	/// handlers and HandlePurchaseResult move it between BASE, the restore states and the success
	/// states.
	/// </summary>
	private PurchaseManagerState m_currentState;
	private bool m_initialized;
	/// <summary>
	/// Guards the BeginPurchase methods so only one store purchase runs at a time. The Unibill
	/// success, cancel and failure handlers clear it, and so do the readiness and offline setup
	/// paths.
	/// </summary>
	private bool m_purchaseAlreadyInProgress;

	// Constructor
	public PurchaseManager() : base(DebugFilter.Level.WARNINGS, DebugFilter.Detail.FUNCTION,
		DebugFilter.Output.UI_LOG, "|") {
	}

	public event Action<string> billerReady;
	
	public event Action<string> onRestoreSuccessful;
	public event Action<string> onRestoreFailure;
	
	/// <summary>
	/// Single-use per-purchase callbacks. BeginPurchase assigns them, and the handlers set them to
	/// null after firing, which also drops any handler added elsewhere with +=.
	/// </summary>
	public event Action<PurchasableItem> onPurchaseSuccessCallback;
	public event Action<PurchasableItem> onPurchaseFailCallback;

	/// <summary>
	/// BeginCoinPurchase and BeginBadgeRefillPurchase assign these rather than add to them, so each
	/// call replaces whatever handlers were set before.
	/// </summary>
	public event Action<CoinPurchasableItem> onCoinPurchaseSuccess;
	public event Action<CoinPurchasableItem, CoinPurchaseFailReason> onCoinPurchaseFail;

	public bool m_initializeDone
	{
		get { return m_initialized; }
	}

	/// <summary>
	/// True only after Unibill reported ready and an account is available; the offline path leaves
	/// the ready flag false, so this stays false there.
	/// </summary>
	public static bool isPurchasingEnabled
	{
		get { return PurchaseManager.instance.m_initializeDone && AccountManager.isAccountAvailable; }
	}

	public bool purchaseAlreadyInProgress
	{
		get { return m_purchaseAlreadyInProgress; }
	}

    
    public void Initialize(CoroutineTracker tracker, System.Object parameter = null, CoroutineManager.Callback callback = null)
    {
		// Hands the work to the coroutine manager with the tracker, timeout and caller's callback.
		// Readiness is signaled later by UniBillReadyEvent, not by this call returning.
		AppMonoManagerBase<CoroutineManager>.instance.AddCoroutineCallback(tracker, parameter, UNIBILL_TIMEOUT, WaitForInitialization, callback);
	}

	/// <summary>
	/// The iterator never yields a value, so it finishes on its first step. When online it only
	/// subscribes and starts Unibill. When offline it forces offline mode and fills empty item
	/// arrays, so the query methods return empty results.
	/// </summary>
	private IEnumerator WaitForInitialization(CoroutineIterator iterator) {
		if(AppManager.isOnlineAvailable) {
			// Without the inventory asset, no handlers are hooked and Unibill is never started, so
			// the manager stays uninitialized and every getter logs a warning.
			if(Resources.Load("unibillInventory.json") == null)	{
				m_debug.LogError("PurchaseManager|You must define your purchasable inventory within the inventory editor!");
				yield break;
			}

			m_coinPurchasableConfig = ConfigManager.instance.GetConfig<CoinPurchasablesConfig>( CoinPurchasablesConfig.AssetInfo());

			// Handlers are attached before Initialise, so a ready event raised during Initialise
			// still reaches UniBillReadyEvent.
			Unibiller.onBillerReady += UniBillReadyEvent;
			Unibiller.onTransactionsRestored += UniBillPurchasesRestoredEvent;
			Unibiller.onPurchaseCancelled += UniBillPurchaseCancelledEvent;
			Unibiller.onPurchaseFailed += UniBillPurchaseFailedEvent;
			Unibiller.onPurchaseComplete += UniBillPurchaseSuccessEvent;

			// Boot up unibiller, wait for callback
			m_debug.Log("PurchaseManager|Initializing Unibiller");
			Unibiller.Initialise();
		} else {
			m_debug.LogWarning("PurchaseManager uninitialized without networking");
			m_initialized = false;
			m_purchaseAlreadyInProgress = false;
			m_currentState = PurchaseManagerState.BASE;
			AppManager.SetForceOffline();
			// m_initialized is false here, so PopulateShopItems installs empty arrays and an empty
			// lookup.
			PopulateShopItems();
		} 
	}

	// Gets called by UniBill when it is done initializing
	private void UniBillReadyEvent(UnibillState state) {
		m_debug.Log("PurchaseManager|onBillerReady: " + state);

		// The flag is set before PopulateShopItems because that method copies Unibill's item lists
		// only when it is true.
		m_initialized = true;
		m_purchaseAlreadyInProgress = false;
		m_currentState = PurchaseManagerState.BASE;
		PopulateShopItems();

		if(billerReady != null) {
			billerReady("Biller Ready with state: " + state.ToString());
		}
	}

	// Gets called by UniBill when it is done restoring purchases
	private void UniBillPurchasesRestoredEvent(bool success) {
		m_debug.Log("PurchaseManager|Transactions restored.");
		
		if(success) {
			m_currentState = PurchaseManagerState.PURCHASE_RESTORED_SUCCESS;

			// A successful restore checks one deck by name and, if the player owns it, sets a
			// profile achievement value to 1.
			DeckManager.Deck testDeck = DeckManager.instance.GetDeck("ElviraDeck");
			if(testDeck != null && testDeck.config.m_info.isOwned) {
				ProfileManager.instance.SetInt(ProfileEnum.ELVIRA_ACHIEVEMENT, 1);
			}

			if(onRestoreSuccessful != null) {
				onRestoreSuccessful("success");
			}
		} else {
			m_currentState = PurchaseManagerState.PURCHASE_RESTORED_FAILURE;
			if(onRestoreFailure != null) {
				onRestoreFailure("fail");
			}
		}
	}

	private void UniBillPurchaseSuccessEvent(PurchasableItem item) {
		m_debug.Log("PurchaseManager|Purchase OK: " + item.Id);
		m_debug.Log("PurchaseManager|" + string.Format("{0} has now been purchased {1} times.", item.name, Unibiller.GetPurchaseCount(item)));

		// The per-purchase success callback runs before HandlePurchaseResult, so it sees
		// m_currentState before the result is applied; the in-progress flag is cleared last.
		if(onPurchaseSuccessCallback != null) {
			onPurchaseSuccessCallback(item);
			onPurchaseSuccessCallback = null;
		}

		HandlePurchaseResult(item);
		
		m_purchaseAlreadyInProgress = false;
	}
	
	private void UniBillPurchaseCancelledEvent(PurchasableItem item) {
		m_debug.Log("PurchaseManager|Purchase cancelled: " + item.Id);
		m_currentState = PurchaseManagerState.BASE;

		AppManagerBase<AnalyticsManager>.instance.PurchaseFunnelCancel (item.Id);

		m_purchaseAlreadyInProgress = false;

		if(onPurchaseFailCallback != null) {
			onPurchaseFailCallback(item);
			onPurchaseFailCallback = null;
		}
	}

	// Called when purchase fails or sometimes when restore transactions happens
	private void UniBillPurchaseFailedEvent(PurchasableItem item) {
		m_debug.Log("PurchaseManager|Purchase failed: " + item.Id);
		m_debug.Log("PurchaseManager|Item Purchase Type = " + item.PurchaseType);

		// unibill sends an event of fail for all non-consumables when restoring purchases
		// we need to ignore all "failures" if item is non-consumable
		if(item.PurchaseType == PurchaseType.NonConsumable) {
			// non consumable item
			m_debug.Log("PurchaseManager|Item is NonConsumable");

			// A positive count means the store already recorded this item, so the failure is
			// treated as a restore and HandlePurchaseResult runs with restore true. A zero count
			// is a real failure and is reported to analytics.
			int purchaseCount = Unibiller.GetPurchaseCount(item);
			m_debug.Log("PurchaseManager|Item Purchase Count = " + purchaseCount);

			if(purchaseCount > 0) {
				m_debug.Log("PurchaseManager|Item is already purchased.  Attempting to restore.");
				HandlePurchaseResult(item, true);
				m_purchaseAlreadyInProgress = false;
			} else {
				m_debug.Log("PurchaseManager|Item has not been purchased");
				AppManagerBase<AnalyticsManager>.instance.PurchaseFunnelError (item.Id);
				m_currentState = PurchaseManagerState.BASE;
				m_purchaseAlreadyInProgress = false;
			}
		} else {
			m_debug.Log("PurchaseManager|Item is not NonConsumable");
			AppManagerBase<AnalyticsManager>.instance.PurchaseFunnelError (item.Id);
			m_currentState = PurchaseManagerState.BASE;
			m_purchaseAlreadyInProgress = false;
		}

		// Both branches above still fire and clear the fail callback, including the restore case.
		if(onPurchaseFailCallback != null) {
			onPurchaseFailCallback(item);
			onPurchaseFailCallback = null;
		}
	}

	/// <summary>
	/// Applies a finished purchase or restore. It reports to analytics, records the first
	/// non-default-deck purchase, then picks the outcome by tests on item.Id in a fixed order:
	/// powerup lookup first, then "slot", "badgerefill" and "deck". An Id containing both "slot"
	/// and "deck" therefore takes the slot branch.
	/// </summary>
	private void HandlePurchaseResult(PurchasableItem item, bool restore = false) {
		if(restore) {
			AppManagerBase<AnalyticsManager>.instance.PurchaseFunnelRestore (item.Id);
		} else {
			// The analytics price is ParseIntegerPrice of the localized price string; for example,
			// "$1,299.00" gives 129900.
			AppManagerBase<AnalyticsManager>.instance.PurchaseFunnelSuccess (item.Id, (ParseIntegerPrice(GetPurchasePrice(item))));
		}

		bool firstPurchase = ProfileManager.instance.GetBool(ProfileEnum.FIRST_PURCHASE);
		// FIRST_PURCHASE stays false until the first purchase whose Id lacks "defaultdeck". It is
		// saved at once, so the analytics call happens once per profile.
		if(!firstPurchase && !item.Id.Contains("defaultdeck")) {
			AppManagerBase<AnalyticsManager>.instance.FirstPurchase(item.Id);
			ProfileManager.instance.SetBool(ProfileEnum.FIRST_PURCHASE, true);
			ProfileManager.instance.Save();
		}

		// A matching powerup ends handling here with state PURCHASE_EQUIPPED and skips the Id
		// tests below.
		PowerupWeaponItem powerup = WeaponItemManager.instance.GetPowerupByStoreId(item.Id);
		if( powerup != null) {
			powerup.PurchaseMade();
			m_currentState = PurchaseManagerState.PURCHASE_EQUIPPED;
			return;
		}
		
		if(item.Id.Contains("slot")) {
			if(restore) {
				m_currentState = PurchaseManagerState.PURCHASE_RESTORED_SUCCESS;
			} else {
				m_currentState = PurchaseManagerState.PURCHASE_SUCCESS;
			}

		} else if (item.Id.Contains("badgerefill")) {
			// CompletePurchase resets the state to BASE only when billing is initialized;
			// otherwise the state is left as it was.
			ConfigManager.instance.RefillLives();
			CompletePurchase();
		} else if (item.Id.Contains("deck")) {
			// deck
			if(item.Id.Contains("defaultdeck")) {
				// default deck
				EquipPurchaseDeck();
			} else {
				// not default deck
				EquipPurchaseDeck();
				// Only a non-default deck reaches this, so a default deck stays at the
				// PURCHASE_EQUIPPED set by EquipPurchaseDeck. Both deck cases equip m_currentItem,
				// not item.
				m_currentState = PurchaseManagerState.PURCHASE_SUCCESS;
			}
		} else {
			// not slot or deck
			m_currentState = PurchaseManagerState.PURCHASE_SUCCESS;
		}
	}

	// this should handle prices retuned by unibiller like this: "US$ 9.99" or "$9.99" or "$19.99t" or "999" or "1.10 g" or (whatever)
	// note that if the string has comma separated triples, they are removed... so the whole number part might not be valid
	private int ParseIntegerPrice(string priceString) {
		// Returns 0 for null, empty, "N/A" or unparsable input, so callers get 0 rather than an
		// error.
		int result = 0;

		if(!string.IsNullOrEmpty(priceString) && priceString != INVALID_PRICE_STRING) {
			StringBuilder workString = new StringBuilder(priceString);
			bool foundDecimalPoint = false;
			// Walking backward lets Remove delete a character without shifting the indices still
			// to be visited. Every character other than a digit or '.' is dropped, commas
			// included, so "1,299.00" becomes "1299.00".
			for (int i = workString.Length-1; i >= 0; --i) {
				char iChar = workString[i];
				if(iChar == '.') {
					foundDecimalPoint = true;
				} else if (iChar < '0' || iChar > '9') {
					workString = workString.Remove(i,1);
				}
			}

			float floatResult;
			if(float.TryParse(workString.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out floatResult)) {
				// Any decimal point scales the value by 100, so "1299.00" gives 129900 while "999"
				// with no point stays 999. The int cast truncates any remaining fraction.
				if(foundDecimalPoint) {
					floatResult *= 100.0f; // turn "9.99" into "999"
				}
				result = (int)floatResult;
			} else {
				// A string reduced to nothing, such as "$", or left with two points fails here,
				// and the result stays 0.
				m_debug.LogError ("Purchase price parse failed: " + workString.ToString () + "[" + priceString + "]" );
			}

		}

		return result;
	}

	// Non public methods
	private void InitiatePurchase(PurchasableItem item) {
		m_debug.Log("Initiating Purchase!");
		// Each store purchase is logged to analytics before Unibill takes over; the outcome
		// arrives through one of the Unibill handlers.
		AppManagerBase<AnalyticsManager>.instance.PurchaseFunnelBuyInitiate (item.Id);
		Unibiller.initiatePurchase(item);
	}

	/// <summary>
	/// Spends gold equal to item.m_price through CurrencyManager and wires each result to close the
	/// waiting popup and raise the coin event. Account errors and general failures both report
	/// HYDRA. REFILL mode calls Refill; every other mode calls Purchase.
	/// </summary>
	private void CompleteCoinPurchase(CoinPurchasableItem item, PurchaseMode mode) {
		m_debug.Log("Initiating purchase: " + item.m_name);
		AppManagerBase<AnalyticsManager>.instance.PurchaseFunnelBuy (item.m_id);

		PanelManager.instance.ShowWaitingPopup("Purchasing...", string.Empty);

		CurrencyManager.CurrencyPurchaseArgs args = new CurrencyManager.CurrencyPurchaseArgs();
		args.currencyType = CurrencyManager.CurrencyTypeEnum.GOLD;
		args.amount = item.m_price;

		args.onAccountAccessError = delegate() {
			PanelManager.instance.DestroyCurrentPopup();
			if(onCoinPurchaseFail != null) {
				onCoinPurchaseFail(item, CoinPurchaseFailReason.HYDRA);
			}
		};

		args.onInsufficientFunds = delegate() {
			PanelManager.instance.DestroyCurrentPopup();
			if(onCoinPurchaseFail != null) {
				onCoinPurchaseFail(item, CoinPurchaseFailReason.NOT_ENOUGH_FUNDS);
			}
		};

		args.onPurchaseFailure = delegate() {
			PanelManager.instance.DestroyCurrentPopup();
			if(onCoinPurchaseFail != null) {
				onCoinPurchaseFail(item, CoinPurchaseFailReason.HYDRA);
			}
		};

		args.onPurchaseSuccess = delegate() {
			PanelManager.instance.DestroyCurrentPopup();
			switch(mode) {
				case PurchaseMode.REFILL:
					item.Refill();
					break;

				default:
					item.Purchase();
					break;
			}

			if(onCoinPurchaseSuccess != null) {
				onCoinPurchaseSuccess(item);
			}
		};

		m_currencyManager.SpendCoins(args);
	}

	// Public methods
	public void RestorePurchases() {
		// When billing is not initialized, the method sets the failure state and raises the
		// failure event at once, so restore UI still gets an answer without Unibill.
		if(m_initialized) {
			m_currentState = PurchaseManagerState.PURCHASE_RESTORING;
			AppManagerBase<AnalyticsManager>.instance.RestorePurchases ();
			Unibiller.restoreTransactions();
		} else {
			m_debug.LogWarning("Billing not initialized!");
			// Just fake a failure event
			m_currentState = PurchaseManagerState.PURCHASE_RESTORED_FAILURE;
			if(onRestoreFailure != null) {
				onRestoreFailure("fail");
			}
		}
	}

	public int GetItemCount(PurchasableItem item)
	{
		int count = 0;
		if(m_initialized) {
			count = Unibiller.GetPurchaseCount(item);
		} else {
			m_debug.LogWarning("Billing not initialized!");
		}
		return count;
	}

	/// <summary>
	/// Returns an empty array, not null, when billing is not ready.
	/// </summary>
	public PurchasableItem[] GetNonConsumablePurchasableItems() {
		if(m_initialized) {
			return m_nonConsumablePurchasableItems;
		} else {
			m_debug.LogWarning("Billing not initialized!");
			return new PurchasableItem[0];
		}
	}

	/// <summary>
	/// Matches by substring, so itemId "coins" would find both "coins_small" and "coins_large".
	/// Only a single match is returned; zero or several matches log a warning and give null.
	/// </summary>
	public PurchasableItem GetConsumablePurchasableItem(string itemId) {
		if(m_initialized) {
			if (m_consumablePurchasableItems != null) {
				IEnumerable<PurchasableItem> items = from item in m_consumablePurchasableItems
					where item.Id.Contains(itemId)
						select item;

				if(items.Count() == 1) {
					return items.Single();
				} else if (items.Count() > 1) {
					m_debug.LogWarning("There are multiple items containing the id " + itemId);
				} else {
					m_debug.LogWarning("There are no items containing the id " + itemId);
				}
			} else {
				m_debug.LogWarning("Consumable purchasable items are null!");
			}

			return null;
		} else {
			m_debug.LogWarning("Billing not initialized!");
			return null;
		}
	}

	public PurchasableItem[] GetConsumablePurchasableItems() {
		if(m_initialized) {
			return m_consumablePurchasableItems;
		} else {
			m_debug.LogWarning("Billing not initialized!");
			return new PurchasableItem[0];
		}
	}

	/// <summary>
	/// When billing is not ready or another store purchase is running, this only logs a warning and
	/// returns. The in-progress flag is set before Unibill is called.
	/// </summary>
	public void BeginPurchase(PurchasableItem theItem) {
		if(!m_initialized || m_purchaseAlreadyInProgress) {
			m_debug.LogWarning(m_initialized ? "Purchase already in progress" : "Billing not initialized!");
			return;
		}
		m_currentItem = theItem;

		m_debug.Log("Purchase item: " + theItem.name);
		m_purchaseAlreadyInProgress = true;
		InitiatePurchase(m_currentItem);
	}

	/// <summary>
	/// Uses the same guard as the plain overload. The callbacks are stored only after the guard
	/// passes, so a refused call leaves the earlier ones in place.
	/// </summary>
	public void BeginPurchase(PurchasableItem item, Action<PurchasableItem> successCallback, Action<PurchasableItem> failCallback) {
		if(!m_initialized || m_purchaseAlreadyInProgress) {
			m_debug.LogWarning(m_initialized ? "Purchase already in progress" : "Billing not initialized!");
			return;
		}
		m_currentItem = item;

		m_debug.Log("Purchase item: " + item.name);
		m_purchaseAlreadyInProgress = true;

		onPurchaseSuccessCallback = successCallback;
		onPurchaseFailCallback = failCallback;
		InitiatePurchase(m_currentItem);
	}

	/// <summary>
	/// There is no ready or in-progress check here; the coin path goes through CurrencyManager
	/// only.
	/// </summary>
	public void BeginCoinPurchase(CoinPurchasableItem item, Action<CoinPurchasableItem> successCallback, Action<CoinPurchasableItem, CoinPurchaseFailReason> failCallback) {
		onCoinPurchaseSuccess = successCallback;
		onCoinPurchaseFail = failCallback;
		CompleteCoinPurchase(item, item.m_mode);
	}

	/// <summary>
	/// Unlike BeginPurchase, this leaves m_currentItem and the per-purchase callbacks untouched, so
	/// only the events and the state report the outcome.
	/// </summary>
	public void BeginPurchaseConsumableItem(PurchasableItem theItem)
	{
		if(!m_initialized || m_purchaseAlreadyInProgress) {
			m_debug.LogWarning(m_initialized ? "Purchase already in progress" : "Billing not initialized!");
			return;
		}
				
		m_purchaseAlreadyInProgress = true;
		InitiatePurchase(theItem);
	}

	public void DeclinePurchase() {
		if(!m_initialized) {
			m_debug.LogWarning("Billing not initialized!");
			return;
		}

		m_currentState = PurchaseManagerState.BASE;

	}

	/// <summary>
	/// Looks up the deck by m_currentItem.Id and equips it; the state is set to PURCHASE_EQUIPPED
	/// before the lookup.
	/// </summary>
	private void EquipPurchaseDeck() {
		if(m_currentItem != null) {
			m_debug.Log("Deck equipped: " + m_currentItem.name);
			m_currentState = PurchaseManagerState.PURCHASE_EQUIPPED;

			DeckManager.Deck deck = DeckManager.instance.GetDeckById(m_currentItem.Id);
			DeckManager.instance.EquipDeck(deck);
		} else {
			m_debug.LogError("No current item to equip!");
		}
	}

	public void CompletePurchase() {
		if(!m_initialized) {
			m_debug.LogWarning("Billing not initialized!");
			return;
		}
		m_currentState = PurchaseManagerState.BASE;
	}

	/// <summary>
	/// Sets the refill handlers, then spends coins on the first configured item whose id contains
	/// "badgerefill". When LIFE_PURCHASE_AVAILABLE is false, the config is missing, or no such item
	/// exists, control falls through to a HYDRA failure with a null item.
	/// </summary>
	public void BeginBadgeRefillPurchase()
	{
		onCoinPurchaseSuccess = OnRefillSuccess;
		onCoinPurchaseFail = OnRefillFail;

		if(ProfileManager.instance.GetBool(ProfileEnum.LIFE_PURCHASE_AVAILABLE)) {
			CoinPurchasableItem item = null;
			if(m_coinPurchasableConfig != null) {
				foreach(CoinPurchasableItem aItem in m_coinPurchasableConfig.m_items) {
					if(aItem.m_id.Contains("badgerefill")) {
						item = aItem;
						break;
					}
				}
				
				if(item != null) {
					CompleteCoinPurchase(item, item.m_mode);
					return;
				} else {
					m_debug.LogError("item not found");
				}
			} else {
				m_debug.LogWarning("Badge refill not available");
			}
		}

		// this means there is some error and this refill is not available... may be caught by researching the log files
		if(onCoinPurchaseFail != null) {
			onCoinPurchaseFail(null, CoinPurchaseFailReason.HYDRA);
		}
	}

	/// <summary>
	/// Clearing LIFE_PURCHASE_AVAILABLE and saving makes a later BeginBadgeRefillPurchase fall
	/// through to the failure path until something sets the flag again.
	/// </summary>
	private void OnRefillSuccess(CoinPurchasableItem item) {
		PanelManager.instance.Back();
		
		onCoinPurchaseSuccess = null;
		
		ProfileManager.instance.SetBool(ProfileEnum.LIFE_PURCHASE_AVAILABLE, false);
		ProfileManager.instance.Save();
	}
	
	/// <summary>
	/// Maps each reason to a popup; only NOT_ENOUGH_FUNDS binds GoBuyCoins to its OK button. The
	/// handler clears itself first, so it handles one failure.
	/// </summary>
	private void OnRefillFail(CoinPurchasableItem item, CoinPurchaseFailReason reason) {
		onCoinPurchaseFail = null;

		switch(reason) {
			case CoinPurchaseFailReason.NOT_ENOUGH_FUNDS:
				PanelManager.instance.ShowNormalPopup(PURCHASE_FAIL_TITLE,
				                                          PURCHASE_FAIL_MESSAGE_FUNDS,
				                                          PopupButtonType.OK,
					GoBuyCoins, 
					PopupButtonType.DECLINE, null);
				break;

			case CoinPurchaseFailReason.HYDRA:
				PanelManager.instance.ShowNormalPopup(PURCHASE_FAIL_TITLE,
				                                          PURCHASE_FAIL_MESSAGE_HYDRA,
				                                          PopupButtonType.OK);
				break;

			case CoinPurchaseFailReason.NONE:
			default:
				PanelManager.instance.ShowNormalPopup(PURCHASE_FAIL_TITLE,
				                                          PURCHASE_FAIL_MESSAGE_NONE,
				                                          PopupButtonType.OK);
				break;
		}
	}

	private void GoBuyCoins(PopupActionButton actionButton) {
		PanelManager.instance.Push( "PurchaseCoinsPopup", true );
	}


	public PurchaseManagerState GetCurrentState() {
		return m_currentState;
	}

	public void SetCurrentState(PurchaseManagerState aState) {
		m_currentState = aState;
	}

	/// <summary>
	/// Copies Unibill's lists when initialized and uses empty arrays otherwise. Dictionary.Add
	/// throws if two items share an Id. Receipts are logged only in debug builds.
	/// </summary>
	private void PopulateShopItems() {
		if(m_initialized) {
			m_allPurchasableItems = Unibiller.AllPurchasableItems;
			m_nonConsumablePurchasableItems = Unibiller.AllNonConsumablePurchasableItems;
			m_consumablePurchasableItems = Unibiller.AllConsumablePurchasableItems;
		} else {
			m_allPurchasableItems = new PurchasableItem[0];
			m_nonConsumablePurchasableItems = new PurchasableItem[0];
			m_consumablePurchasableItems = new PurchasableItem[0];
		}

		m_currentItem = (m_allPurchasableItems.Length > 0) ? m_allPurchasableItems[0] : null;

		m_allPurchasableLookup = new Dictionary<string, PurchasableItem>();
		foreach(PurchasableItem item in m_allPurchasableItems) {
			m_allPurchasableLookup.Add(item.Id, item);
			if(Debug.isDebugBuild) {
				string[] receipts = Unibiller.GetAllPurchaseReceipts(item);
				for(int i = 0; i < receipts.Length; ++i)  {
					m_debug.LogVerbose("PurchaseManager|Reciept for " + item.Id + " = " + receipts[i]);
				}
			}
		}
	}

	public PurchasableItem GetItemById(string id) {
		int count;
		return GetItemAndPurchasesById(id, out count);
	}

	/// <summary>
	/// Unknown ids and uninitialized billing both return null with count 0; the warning is skipped
	/// in the Windows and macOS editors.
	/// </summary>
	public PurchasableItem GetItemAndPurchasesById(string id, out int count) {
		if(m_initialized) {
			if(m_allPurchasableLookup.ContainsKey(id)) {
				PurchasableItem foundItem = m_allPurchasableLookup[id];
				count = Unibiller.GetPurchaseCount(foundItem);
				m_debug.LogVerbose("Id purchase count: " + id + " = " + count);
				if(foundItem == null) {
					m_debug.LogError("PurchasableItem is NULL: " + id);
				}
				return foundItem;
			} else {
				m_debug.LogVerbose("Unknown id: " + id);
			}
		} else {
			if(Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor) {
				m_debug.LogWarning("Billing not initialized!");
			}
		}

		count = 0;
		return null;
	}

	public bool CharacterIsPurchased(string id) {
		if(m_initialized) {
			PurchasableItem item;
			return CharacterIsPurchased(id, out item);
		} else {
			m_debug.LogWarning("Billing not initialized!");
			return false;
		}
	}

	/// <summary>
	/// An item counts as purchased when Unibill reports a purchase count above 0; item is set to
	/// the lookup entry even when the count is 0.
	/// </summary>
	public bool CharacterIsPurchased(string id, out PurchasableItem item) {
		if(!m_initialized) {
			m_debug.LogWarning("Billing not initialized!");
			item = null;
			return false;
		}

		if(m_allPurchasableLookup.ContainsKey(id)) {
			item = m_allPurchasableLookup[id];
			int purchaseCount = Unibiller.GetPurchaseCount(item);
			m_debug.LogVerbose("Id purchase count: " + id + " = " + purchaseCount);
			return purchaseCount > 0;
		} else {
			m_debug.LogVerbose("Unknown id: " + id);
			item = null;
			return false;
		}
	}

    /// <summary>
    /// Returns "N/A" for a null item or an empty localized price, which ParseIntegerPrice then
    /// treats as 0.
    /// </summary>
    public static string GetPurchasePrice(PurchasableItem item)
    {
		if(item == null) {
			return INVALID_PRICE_STRING;
		}

		return string.IsNullOrEmpty(item.localizedPriceString) ? INVALID_PRICE_STRING : item.localizedPriceString;
    }

    /// <summary>
    /// The coin price is the item's m_price as text; for example, 50 becomes "50".
    /// </summary>
    public static string GetPurchasePrice(CoinPurchasableItem item) {
    	if ( item == null || string.IsNullOrEmpty( item.m_price.ToString() ) ) {
    		return INVALID_PRICE_STRING;
    	}
    	
    	return item.m_price.ToString();
    }


}
