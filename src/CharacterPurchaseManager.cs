/*
 * A lazily created single instance that collects avatar and bundle items from PurchaseManager's
 * non-consumables and records which ones have a nonzero Unibiller purchase count. ListCharacters
 * fills both lists, so it must run before IsPurchased reads them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Pelsatia;


public class CharacterPurchaseManager {

    private static CharacterPurchaseManager s_instance;

    private List<PurchasableItem> m_avatars;
    private List<PurchasableItem> m_purchasedAvatars;

    public CharacterPurchaseManager() { }

    public static CharacterPurchaseManager s_Instance
    {
        get { return s_instance ?? (s_instance = new CharacterPurchaseManager()); }
    }


    public void ListCharacters()
    {
        Debug.Log("GETTING PURCHASED CHARACTERS");

        // Matches by substring, so any id containing "avatar" or "bundle" counts.
        m_avatars = AppManagerBase<PurchaseManager>.instance.GetNonConsumablePurchasableItems().Where(c => c.Id.Contains("avatar") || c.Id.Contains("bundle")).ToList();

        m_purchasedAvatars = m_avatars.Where(avatar => Unibiller.GetPurchaseCount(avatar) != 0).ToList();

        /**
         * Display avatars
         **/
        foreach (PurchasableItem avatar in m_avatars)
        {
            Debug.Log(avatar.name + " AVAILABLE");
        }

        foreach (PurchasableItem avatar in m_purchasedAvatars)
        {
            Debug.Log(avatar.name + " PURCHASED");
        }
    }


    /// <summary>
    /// Also a substring match: IsPurchased("cat") is true if a purchased item's id is
    /// "avatar_cat_01".
    /// </summary>
    public bool IsPurchased(string id)
    {
        return m_purchasedAvatars.Any(a => a.Id.Contains(id));
    }



}
