/*
 * Holds the deck definitions that are loaded as a prefab asset, and finds or replaces them by
 * name. Each deck pairs store and ownership metadata with a list of asset bundles chosen by app
 * state. Ownership is computed on every read from a default flag, a purchase count from the
 * purchase manager for the current platform's store id, and a boolean kept in the player profile.
 */
using System.Collections.Generic;
using Pelsatia;
using UnityEngine;

namespace BellesWar
{
    public class DeckConfig : MonoBehaviour
    {
        [System.Serializable]
        public class Info
        {
            public string m_name;
            public bool m_default;
            public bool m_enabled;
            public bool m_canAiUse;
            public DeckType m_deckType;
            public ProfileEnum m_ownedKey;
            public PurchaseData m_purchase;

            /// <summary>
            /// Each read queries the purchase manager and, when a profile key is set, the profile
            /// manager.
            /// </summary>
            public bool isOwned
            {
                get
                {
                    return m_default || isPurchased || isOwnedInProfile;
                }
            }

            /// <summary>
            /// Like isOwned, but also true for decks flagged enabled, so those are listed in the
            /// store before they are owned.
            /// </summary>
            public bool isVisibleInStore
            {
                get
                {
                    return m_default || m_enabled || isPurchased || isOwnedInProfile;
                }
            }

            private bool isOwnedInProfile
            {
                get
                {
                    // NONE means the deck has no profile flag, and the profile manager is not
                    // asked.
                    if (m_ownedKey != ProfileEnum.NONE)
                    {
                        return ProfileManager.instance.GetBool(m_ownedKey);
                    }
                    return false;
                }
            }

            private bool isPurchased
            {
                get
                {
                    // The purchase manager fills count for this platform's store id; one or more
                    // recorded purchases makes the deck purchased.
                    PurchaseData.Platform platform = m_purchase.GetPlatform(AppManager.currentPlatform);
                    int count;
                    PurchaseManager.instance.GetItemAndPurchasesById(platform.m_storeId, out count);
                    return count > 0;
                }
            }

            /// <summary>
            /// Builds a new Info from the scalar fields and calls DeepCopy on the purchase data
            /// instead of sharing the same reference.
            /// </summary>
            public Info DeepCopy()
            {
                return new Info {
                                    m_name = m_name,
                                    m_default = m_default,
                                    m_enabled = m_enabled,
                                    m_canAiUse = m_canAiUse,
                                    m_ownedKey = m_ownedKey,
                                    m_deckType = m_deckType,
                                    m_purchase = m_purchase.DeepCopy()
                                };
            }
        }

        [System.Serializable]
        public class Deck
        {
            public Info m_info;
            public List<AppBundleInfo> m_bundles = new List<AppBundleInfo>();

            public Deck DeepCopy()
            {
                // Builds a new Deck from a deep copy of the info and a bundle list copied through
                // AppBundleInfo.DeepCopyList.
                return new Deck { m_info = m_info.DeepCopy(), m_bundles = AppBundleInfo.DeepCopyList(m_bundles) };
            }

            public AppBundleInfo GetBundle(AppManager.State state)
            {
                // The choice among bundles for the given state is made by AppBundleInfo.GetBundle.
                return AppBundleInfo.GetBundle(m_bundles, state);
            }
        }

        public List<Deck> m_decks = new List<Deck>();

        public static AppAssetInfo AssetInfo()
        {
            // Descriptor used to load this config as a prefab with no variant.
            return new AppAssetInfo("Decks", "DeckConfig", AppManager.Format.PREFAB, AppManager.Variant.NONE);
        }

        /// <summary>
        /// Linear search on exact name: the first match is returned, and null when no deck matches.
        /// </summary>
        public Deck GetDeck( string name )
        {
            foreach ( var deck in m_decks )
            {
                if (deck.m_info.m_name == name)
                {
                    return deck;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes the first deck with the same name and appends the replacement at the end, so
        /// that deck's position changes; with no match the replacement is just added. Removing
        /// inside the foreach works only because break exits before the enumerator advances again.
        /// </summary>
        public void ReplaceDeck( Deck replacement )
        {
            foreach ( var deck in m_decks )
            {
                if (deck.m_info.m_name == replacement.m_info.m_name)
                {
                    m_decks.Remove( deck );
                    break;
                }
            }

            m_decks.Add( replacement );
        }
    }
}
