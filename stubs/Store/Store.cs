// Stand-in for the store service (Soomla): balances are real, billing answers unpaid.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
    public static class StoreSettings
    {
        /// <summary>
        /// True when purchases go through the IranApps billing helper instead of the store.
        /// </summary>
        public static bool IranAppsBP = false;
    }

    public static class SoomlaStore
    {
        public static IStoreAssets Assets { get; private set; }

        /// <summary>
        /// Keeps the catalogue and tells the listeners the store is ready.
        /// </summary>
        public static void Initialize(IStoreAssets assets)
        {
            Assets = assets;
            StoreEvents.RaiseSoomlaStoreInitialized();
        }

        /// <summary>
        /// Does nothing in this stub, whereas Soomla starts its in-app billing service in the
        /// background here.
        /// </summary>
        public static void StartIabServiceInBg()
        {
        }

        /// <summary>
        /// Does nothing in this stub, whereas Soomla stops that background billing service.
        /// </summary>
        public static void StopIabServiceInBg()
        {
        }
    }

    public static class StoreEvents
    {
        public static event Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
        public static event Action OnSoomlaStoreInitialized;
        public static event Action<VirtualCurrency, int, int> OnCurrencyBalanceChanged;

        internal static void RaiseMarketPurchase(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra)
        {
            if (OnMarketPurchase != null)
            {
                OnMarketPurchase(item, payload, extra);
            }
        }

        internal static void RaiseSoomlaStoreInitialized()
        {
            if (OnSoomlaStoreInitialized != null)
            {
                OnSoomlaStoreInitialized();
            }
        }

        internal static void RaiseCurrencyBalanceChanged(VirtualCurrency currency, int balance, int amountAdded)
        {
            if (OnCurrencyBalanceChanged != null)
            {
                OnCurrencyBalanceChanged(currency, balance, amountAdded);
            }
        }
    }

    /// <summary>
    /// Currency balances kept in memory by item id.
    /// </summary>
    public static class StoreInventory
    {
        /// <summary>
        /// The market answers unpaid unless this is set (by a test).
        /// </summary>
        public static bool MarketPays = false;

        /// <summary>
        /// Balances live only in this dictionary and are lost when the program ends, whereas Soomla
        /// keeps them in its storage on the device.
        /// </summary>
        private static Dictionary<string, int> _Balances = new Dictionary<string, int>();

        public static int GetItemBalance(string itemId)
        {
            int balance;
            _Balances.TryGetValue(itemId, out balance);
            return balance;
        }

        public static void GiveItem(string itemId, int amount)
        {
            ChangeBalance(itemId, amount);
        }

        public static void TakeItem(string itemId, int amount)
        {
            ChangeBalance(itemId, -amount);
        }

        /// <summary>
        /// Buys the pack with the given item id from the market; when paid, its currency is given
        /// and the purchase announced.
        /// </summary>
        public static void BuyItem(string itemId, string payload)
        {
            VirtualCurrencyPack pack = null;
            if (SoomlaStore.Assets != null)
            {
                foreach (VirtualCurrencyPack p in SoomlaStore.Assets.GetCurrencyPacks())
                {
                    if (p.ItemId == itemId)
                    {
                        pack = p;
                    }
                }
            }
            if (pack == null)
            {
                throw new ArgumentException("store: no item " + itemId);
            }
            // Unless MarketPays is set, the stub only logs and returns without raising any event,
            // whereas Soomla opens the market's purchase flow.
            if (!MarketPays)
            {
                Console.WriteLine("store: purchase of " + itemId + " not paid");
                return;
            }
            Console.WriteLine("store: purchase of " + itemId + " paid");
            GiveItem(pack.CurrencyItemId, pack.CurrencyAmount);
            StoreEvents.RaiseMarketPurchase(pack, payload, new Dictionary<string, string>());
        }

        private static void ChangeBalance(string itemId, int amount)
        {
            VirtualCurrency currency = FindCurrency(itemId);
            int balance = GetItemBalance(itemId) + amount;
            _Balances[itemId] = balance;
            StoreEvents.RaiseCurrencyBalanceChanged(currency, balance, amount);
        }

        private static VirtualCurrency FindCurrency(string itemId)
        {
            if (SoomlaStore.Assets != null)
            {
                foreach (VirtualCurrency c in SoomlaStore.Assets.GetCurrencies())
                {
                    if (c.ItemId == itemId)
                    {
                        return c;
                    }
                }
            }
            throw new ArgumentException("store: no currency " + itemId);
        }
    }
}
