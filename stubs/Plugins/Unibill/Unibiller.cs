// Stand-in for Unibill's Unibiller: billing with no store behind it, so it answers unpaid. Initialise
// reads the items of Resources unibillInventory.json (a TextAsset) and reports ready; every purchase
// fails; restoring finds nothing. Answers come on the next frame, as a store's would.
//
// Inventory format: {"items": [{"id": "...", "name": "...", "description": "...",
// "purchaseType": "Consumable" | "NonConsumable" | "Subscription", "localizedPriceString": "$0.99"}]}
// (the list may also be the whole document or sit under another key; key case does not matter).
//
// The only way to have a purchase paid is testStore, which only tests set: the code that answers
// "paid" lies in the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public static class Unibiller
{
	public const string INVENTORY_PATH = "unibillInventory.json";

	private static PurchasableItem[] s_items = new PurchasableItem[0];
	private static readonly Dictionary<string, List<string>> s_receipts = new Dictionary<string, List<string>>();
	private static readonly Queue<Action> s_pending = new Queue<Action>();

	public static event Action<UnibillState> onBillerReady;
	public static event Action<bool> onTransactionsRestored;
	public static event Action<PurchasableItem> onPurchaseCancelled;
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<PurchasableItem> onPurchaseComplete;

	/// <summary>For tests only: decides each purchase (true: paid). Null, as in every run of the game: every purchase fails.</summary>
	public static Func<PurchasableItem, bool> testStore { get; set; }

	public static PurchasableItem[] AllPurchasableItems
	{
		get { return s_items.ToArray(); }
	}

	public static PurchasableItem[] AllNonConsumablePurchasableItems
	{
		get { return s_items.Where(i => i.PurchaseType == PurchaseType.NonConsumable).ToArray(); }
	}

	public static PurchasableItem[] AllConsumablePurchasableItems
	{
		get { return s_items.Where(i => i.PurchaseType == PurchaseType.Consumable).ToArray(); }
	}

	/// <summary>Reads the inventory and reports ready (CRITICAL_ERROR, with no items, when it can't be read).</summary>
	public static void Initialise()
	{
		UnibillState state = UnibillState.SUCCESS;
		try
		{
			TextAsset asset = Resources.Load(INVENTORY_PATH, typeof(TextAsset)) as TextAsset;
			if (asset == null)
			{
				Debug.LogError("Unibill: no inventory " + INVENTORY_PATH + " in Resources");
				s_items = new PurchasableItem[0];
				state = UnibillState.CRITICAL_ERROR;
			}
			else
			{
				s_items = ReadInventory(asset.text);
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Unibill: inventory " + INVENTORY_PATH + " can't be read: " + e.Message);
			s_items = new PurchasableItem[0];
			state = UnibillState.CRITICAL_ERROR;
		}
		Later(() => { if (onBillerReady != null) onBillerReady(state); });
	}

	/// <summary>Asks the store for the item: without a store it fails.</summary>
	public static void initiatePurchase(PurchasableItem purchasable, string developerPayload = "")
	{
		if (purchasable == null)
		{
			Debug.LogError("Unibill: initiatePurchase with no item");
			return;
		}
		Func<PurchasableItem, bool> store = testStore;
		bool paid = store != null && s_items.Contains(purchasable) && store(purchasable);
		if (paid)
		{
			List<string> receipts;
			if (!s_receipts.TryGetValue(purchasable.Id, out receipts))
			{
				receipts = new List<string>();
				s_receipts[purchasable.Id] = receipts;
			}
			receipts.Add("test:" + purchasable.Id + ":" + (receipts.Count + 1));
			Later(() => { if (onPurchaseComplete != null) onPurchaseComplete(purchasable); });
		}
		else
		{
			Debug.Log("Unibill: purchase of " + purchasable.Id + " failed (no store)");
			Later(() => { if (onPurchaseFailed != null) onPurchaseFailed(purchasable); });
		}
	}

	/// <summary>Announces again the items owned for good, then reports the restore done.</summary>
	public static void restoreTransactions()
	{
		foreach (PurchasableItem item in AllNonConsumablePurchasableItems)
		{
			if (GetPurchaseCount(item) > 0)
			{
				PurchasableItem owned = item;
				Later(() => { if (onPurchaseComplete != null) onPurchaseComplete(owned); });
			}
		}
		Later(() => { if (onTransactionsRestored != null) onTransactionsRestored(true); });
	}

	public static int GetPurchaseCount(PurchasableItem item)
	{
		List<string> receipts;
		return item != null && s_receipts.TryGetValue(item.Id, out receipts) ? receipts.Count : 0;
	}

	public static string[] GetAllPurchaseReceipts(PurchasableItem forItem)
	{
		List<string> receipts;
		return forItem != null && s_receipts.TryGetValue(forItem.Id, out receipts) ? receipts.ToArray() : new string[0];
	}

	private static void Later(Action action)
	{
		s_pending.Enqueue(action);
		// Subscribing again after removing keeps one subscription, also after EngineHost.Reset.
		EngineHost.frameStarted -= Deliver;
		EngineHost.frameStarted += Deliver;
	}

	private static void Deliver()
	{
		int count = s_pending.Count;
		for (int i = 0; i < count; i++)
		{
			try
			{
				s_pending.Dequeue()();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	private static PurchasableItem[] ReadInventory(string json)
	{
		List<PurchasableItem> items = new List<PurchasableItem>();
		using (JsonDocument doc = JsonDocument.Parse(json))
		{
			JsonElement list = FindList(doc.RootElement);
			if (list.ValueKind != JsonValueKind.Array)
			{
				throw new FormatException("no list of items");
			}
			foreach (JsonElement entry in list.EnumerateArray())
			{
				string id = Text(entry, "id");
				if (string.IsNullOrEmpty(id))
				{
					continue;
				}
				PurchaseType type = PurchaseType.Consumable;
				string typeText = Text(entry, "purchaseType");
				if (!string.IsNullOrEmpty(typeText) && !Enum.TryParse(typeText, true, out type))
				{
					throw new FormatException("item " + id + ": unknown purchaseType " + typeText);
				}
				items.Add(new PurchasableItem(id, Text(entry, "name") ?? id, Text(entry, "description") ?? "", type,
					Text(entry, "localizedPriceString") ?? Text(entry, "localizedPrice") ?? ""));
			}
		}
		return items.ToArray();
	}

	private static JsonElement FindList(JsonElement root)
	{
		if (root.ValueKind != JsonValueKind.Object)
		{
			return root;
		}
		foreach (string key in new[] { "items", "inventory", "purchasableItems" })
		{
			JsonElement value;
			if (TryGet(root, key, out value) && value.ValueKind == JsonValueKind.Array)
			{
				return value;
			}
		}
		foreach (JsonProperty property in root.EnumerateObject())
		{
			if (property.Value.ValueKind == JsonValueKind.Array)
			{
				return property.Value;
			}
		}
		return root;
	}

	private static string Text(JsonElement entry, string key)
	{
		JsonElement value;
		if (!TryGet(entry, key, out value))
		{
			return null;
		}
		return value.ValueKind == JsonValueKind.String ? value.GetString() : value.ToString();
	}

	private static bool TryGet(JsonElement obj, string key, out JsonElement value)
	{
		if (obj.ValueKind == JsonValueKind.Object)
		{
			foreach (JsonProperty property in obj.EnumerateObject())
			{
				if (string.Equals(property.Name, key, StringComparison.OrdinalIgnoreCase))
				{
					value = property.Value;
					return true;
				}
			}
		}
		value = default(JsonElement);
		return false;
	}
}
