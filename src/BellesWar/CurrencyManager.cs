/*
 * Keeps the player's gold coin balance in the profile store and changes it through coroutines.
 * Every balance change runs UpdatePurse, which reloads the profile, adds a signed amount clamped
 * at zero and saves. SpendCoins passes a negative amount, while RefundCoins and completed store
 * purchases pass positive ones. goldCoinBalance reads the cached profile value directly, so
 * callers that need a fresh value use GetGoldCoinBalance, which reloads first. Store purchases
 * start in PurchaseCoins and finish in PurchaseSuccess or PurchaseFail, both of which pop the
 * panel stack.
 */
using System;
using System.Collections;
using Pelsatia;
using UnityEngine;

namespace BellesWar
{
    public class CurrencyManager : AppManagerBase<CurrencyManager>
    {
        public const string FEATURE = "Currency";
        private const DebugFilter.Level DEBUG_LEVEL = DebugFilter.Level.ALL;
        private const DebugFilter.Detail DEBUG_DETAIL = DebugFilter.Detail.FUNCTION;
        private const DebugFilter.Output DEBUG_OUTPUT = DebugFilter.Output.LOG;

        private const string PURCHASE_FAIL_TITLE = "Error!";
        private const string PURCHASE_FAIL_MESSAGE = "Purchase Failed!";

        public enum CurrencyTypeEnum
        {
            NONE,
            GOLD
        }

        public enum GameBetType
        {
            NONE,
            AUTO,
            MIN_BET
        }

        /// <summary>
        /// Request for SpendCoins. Each handler is optional, and at most one of them runs per call,
        /// chosen by whether the profile reloaded, whether funds sufficed and whether UpdatePurse
        /// failed.
        /// </summary>
        public class CurrencyPurchaseArgs
        {
            public CurrencyPurchaseArgs() { }

            public CurrencyTypeEnum currencyType { get; set; }
            public int amount { get; set; }
            public CurrencyPurchaseHandler onAccountAccessError { get; set; }
            public CurrencyPurchaseHandler onInsufficientFunds { get; set; }
            public CurrencyPurchaseHandler onPurchaseFailure { get; set; }
            public CurrencyPurchaseHandler onPurchaseSuccess { get; set; }
        }

        public delegate void CurrencyPurchaseHandler();

        private GameBetType m_gameBetType = GameBetType.MIN_BET;

        public CurrencyManager() : base(DebugFilter.Level.WARNINGS, DebugFilter.Detail.FUNCTION, DebugFilter.Output.UI_LOG, "|") { }

        public int goldCoinBalance
        {
            // Reads whatever the profile currently holds without reloading, so the value may be
            // stale until ReloadProfile runs.
            get { return ProfileManager.instance.GetInt(ProfileEnum.GOLD_COINS); }
        }

        public GameBetType gameBetType
        {
            get { return m_gameBetType; }
            set { m_gameBetType = value; }
        }

        /// <summary>
        /// Runs the reload coroutine and then hands callback the fresh balance, or 0 when the
        /// reload failed, so a 0 cannot be told apart from an empty purse.
        /// </summary>
        public void GetGoldCoinBalance(Action<int> callback)
        {
            var routineTracker = AppMonoManagerBase<CoroutineManager>.instance.CreateTracker(CoroutineManager.LogLevel.NONE);

            AppMonoManagerBase<CoroutineManager>.instance.AddCoroutineCallback(routineTracker, null, 0,
               GetGoldCoinBalanceCoroutine,
               (routine) =>
               {
                   if (routine.failed)
                   {
                       Debug.LogError("Error while reloading account in GetGoldCoinBalance.");
                   }
                   if (callback != null)
                   {
                       callback(routine.failed ? 0 : goldCoinBalance);
                   }
               }
           );
        }

        private IEnumerator GetGoldCoinBalanceCoroutine(CoroutineIterator iterator)
        {
            bool reloadComplete = false;
            AccountManager.instance.ReloadProfile(isSuccess =>
            {
                if (!isSuccess)
                {
                    m_debug.LogError("Error while reloading profile in GetGoldCoinBalanceCoroutine.");
                    iterator.SetFailure();
                }
                reloadComplete = true;
            });
            // Polls each frame until ReloadProfile's callback fires; the coroutine ends only then,
            // so completion callbacks see the reloaded profile.
            while (!reloadComplete) { yield return null; }
        }

        public bool PurchaseCoins(CoinShopItem coinShopItem)
        {
            // The waiting popup stays up until PurchaseSuccess or PurchaseFail pops the stack.
            AppMonoManagerBase<PanelManager>.instance.Push("Common/GenericWaitingPopup", false);
            AppManagerBase<PurchaseManager>.instance.BeginPurchase(coinShopItem.GetSelfItem(), PurchaseSuccess, PurchaseFail);
            // Returns false in every case; the outcome arrives only through the purchase
            // callbacks.
            return false;
        }

        public void SpendCoins(CurrencyPurchaseArgs coinParams)
        {
            //reload profile from disk
            AccountManager.instance.ReloadProfile(isSuccess =>
            {
                // The balance check runs on the freshly reloaded profile; only GOLD can be spent,
                // so a NONE request reports insufficient funds.
                if (isSuccess)
                {
                    var type = coinParams.currencyType;
                    var amountToSpend = coinParams.amount;

                    if (type == CurrencyTypeEnum.GOLD && goldCoinBalance >= amountToSpend)
                    {
                        // update local cache and update data disk
                        var routineTracker = AppMonoManagerBase<CoroutineManager>.instance.CreateTracker(CoroutineManager.LogLevel.NONE);

                        // The amount is negated here because UpdatePurse always adds; spending 500
                        // from 1200, for example, stores 700.
                        AppMonoManagerBase<CoroutineManager>.instance.AddCoroutineCallback(routineTracker, -amountToSpend,
                            0, UpdatePurse, (routine) =>
                            {
                                if (!routine.failed)
                                {
                                    if (coinParams.onPurchaseSuccess != null) { coinParams.onPurchaseSuccess(); }
                                }
                                else
                                {
                                    if (coinParams.onPurchaseFailure != null) { coinParams.onPurchaseFailure(); }
                                }
                            });
                    }
                    else if (coinParams.onInsufficientFunds != null) { coinParams.onInsufficientFunds(); }
                }
                else if (coinParams.onAccountAccessError != null) { coinParams.onAccountAccessError(); }
            });
        }

        public IEnumerator UpdatePurse(CoroutineIterator iterator)
        {
            bool reloadComplete = false;
            AccountManager.instance.ReloadProfile(isSuccess =>
            {
                if (isSuccess)
                {
                    // The coroutine parameter must be an int holding the signed change.
                    var amount = (int) iterator.parameter;
                    var updatedBalance = goldCoinBalance + amount;
                    
                    // Clamped so the stored balance never drops below zero; a balance of 300 with
                    // a change of -500, for example, stores 0.
                    updatedBalance = Mathf.Max(0, updatedBalance);
                    ProfileManager.instance.SetInt(ProfileEnum.GOLD_COINS, updatedBalance);
                    ProfileManager.instance.Save();
                }
                else
                {
                    m_debug.LogError("Error while reloading profile in UpdatePurse.");
                    iterator.SetFailure();
                }
                reloadComplete = true;
            });
            while (!reloadComplete) { yield return null; }
        }

        public void RefundCoins(int amount)
        {
            var routineTracker = AppMonoManagerBase<CoroutineManager>.instance.CreateTracker(CoroutineManager.LogLevel.NONE);
            // Adds amount through UpdatePurse with no completion callback, so a failed reload is
            // only logged.
            AppMonoManagerBase<CoroutineManager>.instance.AddCoroutine(routineTracker, amount, 0, UpdatePurse);
        }

        public int GetBetAmount(BetType betType)
        {
            switch (betType)
            {
                case BetType.NONE:
                    return 0;
                case BetType.MINIMUM:
                    // MINIMUM never exceeds the current balance: with a minimum bet of 100 and 40
                    // coins it returns 40. MEDIUM and MAXIMUM return the configured amounts
                    // without checking the balance.
                    return (goldCoinBalance < AppManagerBase<ConfigManager>.instance.gameConfig.m_minimumBet) ? goldCoinBalance : AppManagerBase<ConfigManager>.instance.gameConfig.m_minimumBet;
                case BetType.MEDIUM:
                    return AppManagerBase<ConfigManager>.instance.gameConfig.m_mediumBet;
                case BetType.MAXIMUM:
                    return AppManagerBase<ConfigManager>.instance.gameConfig.m_maximumBet;
                default:
                    Debug.LogError("Invalid bet type!");
                    return 0;
            }
        }

        private void PurchaseSuccess(PurchasableItem item)
        {
            // The coin count is read from the item's description, which must be a plain integer
            // for int.Parse to succeed.
            int coins = int.Parse(item.description);

            var updates = AppMonoManagerBase<CoroutineManager>.instance.CreateTracker(CoroutineManager.LogLevel.NONE);
         
            // All three branches add the same coins; an id containing none of the markers adds
            // nothing but still pops the panel.
            if (item.Id.Contains("opt1"))
            {
                AppMonoManagerBase<CoroutineManager>.instance.AddCoroutine(updates, coins, 0, UpdatePurse);
            }
            else if (item.Id.Contains("opt2"))
            {
                AppMonoManagerBase<CoroutineManager>.instance.AddCoroutine(updates, coins, 0, UpdatePurse);
            }
            else if (item.Id.Contains("opt3"))
            {
                AppMonoManagerBase<CoroutineManager>.instance.AddCoroutine(updates, coins, 0, UpdatePurse);
            }
            AppMonoManagerBase<PanelManager>.instance.Back();
        }

        private void PurchaseFail(PurchasableItem item)
        {
            // The panel stack is popped only after the player dismisses the error.
            AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup(PURCHASE_FAIL_TITLE, PURCHASE_FAIL_MESSAGE, PopupButtonType.OK, button =>
            {
                AppMonoManagerBase<PanelManager>.instance.Back();
            });
        }
    }
}
