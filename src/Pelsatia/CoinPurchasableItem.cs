/*
 * Serializable shop item whose ownership or remaining amount lives in the profile entry
 * m_profileEntry. Purchase and Revoke write that entry as a flag, and Refill writes it as a count
 * equal to m_maxAmount.
 */
using System;

namespace Pelsatia
{
    [Serializable]
    public class CoinPurchasableItem
    {
        public string m_name;
        public string m_id;
        public string m_description;
        public int m_price;
        public int m_maxAmount;
        public PurchaseMode m_mode;
        public ProfileEnum m_profileEntry;

        public CoinPurchasableItem() { }

        public bool isOwned
        {
            get { return ProfileManager.instance.GetBool(m_profileEntry); }
        }

        /// <summary>
        /// Sets the flag and saves the profile immediately.
        /// </summary>
        public void Purchase()
        {
            ProfileManager.instance.SetBool(m_profileEntry, true);
            ProfileManager.instance.Save();
        }

        public void Refill()
        {
            // Stores m_maxAmount as an int under the same entry that Purchase uses as a bool.
            ProfileManager.instance.SetInt(m_profileEntry, m_maxAmount);
            ProfileManager.instance.Save();
        }

        public void Revoke()
        {
            ProfileManager.instance.SetBool(m_profileEntry, false);
        }
    }
}
