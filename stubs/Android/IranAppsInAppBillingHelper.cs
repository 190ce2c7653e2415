// Stand-in for the IranApps market's billing (Skill.Android): purchases answer unpaid.
using System;
using System.Collections.Generic;
using SimpleJSON;

namespace Skill.Android
{
    /// <summary>
    /// Lives on a kept object made on first use, like the device plugin's, so a new engine run starts it afresh.
    /// </summary>
    public class IranAppsInAppBillingHelper : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// The market answers unpaid unless this is set (by a test).
        /// </summary>
        public static bool Pays = false;

        private static IranAppsInAppBillingHelper _Instance;
        private int _Tokens;

        public static IranAppsInAppBillingHelper Instance
        {
            get
            {
                if (_Instance == null)
                {
                    var go = new UnityEngine.GameObject("IranAppsInAppBillingHelper");
                    DontDestroyOnLoad(go);
                    _Instance = go.AddComponent<IranAppsInAppBillingHelper>();
                }
                return _Instance;
            }
        }

        public event Action<BuyResult> BuyProductStatus;
        public event Action<ConsumeResult> ConsumeStatus;
        public event Action<GetPurchasesResult> GetPurchasesStatus;

        /// <summary>
        /// Answers the purchases not yet consumed: none here.
        /// </summary>
        public void GetPurchases()
        {
            if (GetPurchasesStatus != null)
            {
                GetPurchasesStatus(new GetPurchasesResult(true, new List<PurchaseData>()));
            }
        }

        public void BuyProduct(string productId, string payload, bool consumable)
        {
            BuyResult result;
            if (Pays)
            {
                _Tokens++;
                Console.WriteLine("store: purchase of " + productId + " paid");
                result = new BuyResult(true, new PurchaseItem(productId, payload, "token" + _Tokens));
            }
            else
            {
                Console.WriteLine("store: purchase of " + productId + " not paid");
                result = new BuyResult(false, null);
            }
            if (BuyProductStatus != null)
            {
                BuyProductStatus(result);
            }
        }

        public void ConsumeProduct(string token)
        {
            if (ConsumeStatus != null)
            {
                ConsumeStatus(new ConsumeResult());
            }
        }
    }
}

namespace SimpleJSON
{
    public class PurchaseItem
    {
        private string _ProductId;
        private string _DeveloperPayload;
        private string _PurchaseToken;

        public PurchaseItem(string productId, string developerPayload, string purchaseToken)
        {
            _ProductId = productId;
            _DeveloperPayload = developerPayload;
            _PurchaseToken = purchaseToken;
        }

        public string GetProductId()
        {
            return _ProductId;
        }

        public string GetDeveloperPayload()
        {
            return _DeveloperPayload;
        }

        public string GetPurchaseToken()
        {
            return _PurchaseToken;
        }
    }

    public class PurchaseData
    {
        public PurchaseItem GetPurchaseItem()
        {
            return null;
        }
    }

    public class GetPurchasesResult
    {
        private bool _Success;
        private List<PurchaseData> _Datas;

        public GetPurchasesResult(bool success, List<PurchaseData> datas)
        {
            _Success = success;
            _Datas = datas;
        }

        public bool IsSuccess()
        {
            return _Success;
        }

        public List<PurchaseData> GetPurchaseDatas()
        {
            return _Datas;
        }
    }

    public class BuyResult
    {
        private bool _Success;
        private PurchaseItem _Item;

        public BuyResult(bool success, PurchaseItem item)
        {
            _Success = success;
            _Item = item;
        }

        public bool IsSuccess()
        {
            return _Success;
        }

        public PurchaseItem GetPurchaseItem()
        {
            return _Item;
        }
    }

    public class ConsumeResult
    {
    }
}
