/*
 * Connects the game to Unity IAP: it builds the product catalogue from a PurchaseConfig, starts
 * the store, starts purchases and grants their rewards. Init must set the config before Start
 * calls InitializePurchasing, which iterates its purchases. The store reports back through
 * OnInitialized, ProcessPurchase and OnPurchaseFailed. Successful purchases, and every purchase in
 * fake-shop mode, which bypasses the store, reach OnBuyPurchase one frame later; it grants money
 * or removes ads, then calls the single pending completion callback. Store handles are static, so
 * they outlive the instance and a later instance skips initialisation. Subscription state is
 * cached in SubscriptionManager objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace tapSolder
{
    public class ShopManager : Singleton<ShopManager>, IStoreListener
    {
        private PurchaseConfig purchaseConfig;
        public PurchaseConfig PurchaseConfig => purchaseConfig;

        #region Puchase

        /// <summary>
        /// Static, so they are shared by all instances and survive the object being destroyed.
        /// </summary>
        private static IStoreController m_StoreController;
        private static IExtensionProvider m_StoreExtensionProvider;
        private static IAppleExtensions m_AppleExtensions;

        #endregion

        private Dictionary<string, string> dictm_AppleExtensions;
        private List<SubscriptionManager> subscriptionProductsList = new List<SubscriptionManager>();
        /// <summary>
        /// Only one callback can wait at a time; a new BuyProductID call replaces one that has not
        /// yet been answered.
        /// </summary>
        private Action<bool, PurchaseInfo> onPurchaseCompleted;
        /// <summary>
        /// Invoked in Start as soon as initialisation is requested, not when the store reports
        /// ready, and only if assigned before Start runs.
        /// </summary>
        public Action InitializeAction;

        private void Awake()
        {
            // Keeps the shop and its pending callback across scene loads.
            DontDestroyOnLoad(gameObject);
        }

        void Start()
        {
            // Skipped once the static controller exists, so the catalogue is built only once per
            // process.
            if (m_StoreController == null)
            {
                InitializePurchasing();
                if (InitializeAction != null)
                {
                    InitializeAction();
                }
            }
        }

        public void Init(PurchaseConfig purchaseConfig)
        {
            this.purchaseConfig = purchaseConfig;
        }

        public void InitializePurchasing()
        {
            if (IsInitialized())
            {
                return;
            }

            // Each product is registered under productId, with Google Play using productId and the
            // Apple store using productIdIOS as their store ids.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var purchase in purchaseConfig.purchases)
            {
                builder.AddProduct(purchase.productId, purchase.behavior,
                    new IDs
                    {
                        {purchase.productId, GooglePlay.Name},
                        {purchase.productIdIOS, AppleAppStore.Name}
                    });
            }

            // Asynchronous; the result comes back through OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }

        public bool IsInitialized()
        {
            // Fake-shop mode always reports ready, so callers go ahead without a real store.
            if (Singleton<GameManager>.Instance.IsFakeShop)
            {
                return true;
            }

            return m_StoreController != null && m_StoreExtensionProvider != null;
        }

        /// <summary>
        /// In fake mode the reward is granted with no store; an id missing from the config gives
        /// null info, so the coroutine does nothing and the callback stays pending. In store mode
        /// nothing happens if the store is not ready or the product cannot be bought.
        /// </summary>
        public void BuyProductID(string productId, Action<bool, PurchaseInfo> onPurchaseCompleted)
        {
            if (Singleton<GameManager>.Instance.IsFakeShop)
            {
                var info = FindPurchase(productId);
                this.onPurchaseCompleted = onPurchaseCompleted;
                StartCoroutine(OnBuyPurchase(info));
                return;
            }

            if (IsInitialized())
            {
                this.onPurchaseCompleted = onPurchaseCompleted;
                Product product = m_StoreController.products.WithID(productId);

                if (product != null && product.availableToPurchase)
                {
                    m_StoreController.InitiatePurchase(product);
                }
            }
        }

        /// <summary>
        /// Runs only on Apple platforms and ignores the result; restored items come back through
        /// ProcessPurchase.
        /// </summary>
        public void RestorePurchases()
        {
            if (!IsInitialized())
            {
                return;
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                m_StoreExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions((result) => { });
            }
        }

        /// <summary>
        /// A failed start leaves the controller null, so IsInitialized stays false and purchase
        /// calls do nothing.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
        }

        /// <summary>
        /// Reports Complete right away, so the store treats the transaction as finished before the
        /// reward is granted a frame later. The definition id matches productId because products
        /// were added under that id.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            var info = FindPurchase(e.purchasedProduct.definition.id);
            StartCoroutine(OnBuyPurchase(info));


            return PurchaseProcessingResult.Complete;
        }

        private IEnumerator OnBuyPurchase(PurchaseInfo info)
        {
            // Waits one frame, so reward and callback always run on a later frame in both fake and
            // store mode.
            yield return null;
            if (info != null)
            {
                switch (info.type)
                {
                    case GameProductType.Money:
                        BuyMoney(info);
                        break;
                    case GameProductType.NoAds:
                        BuyNoAds(info);
                        break;
                    case GameProductType.SpecialOffer:
                        BuySpecialOffer(info);
                        break;
                    default:
                        // An unknown type throws inside the coroutine, so the callback is not
                        // invoked and stays pending.
                        throw new ArgumentOutOfRangeException();
                }

                if (onPurchaseCompleted != null)
                {
                    onPurchaseCompleted(true, info);
                }

                // Cleared so each callback answers one purchase only.
                onPurchaseCompleted = null;
            }
        }

        /// <summary>
        /// info is null when the product is not in the config; the callback still receives false.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            var info = FindPurchase(product.definition.id);
            if (onPurchaseCompleted != null)
            {
                onPurchaseCompleted(false, info);
            }

            onPurchaseCompleted = null;
        }

        private void OnDeferred(Product item)
        {
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions) // Called when Unity IAP is ready to make purchases
        {
            // Persist the controller & extensions 
            m_StoreController = controller;
            m_StoreExtensionProvider = extensions;
            m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
            m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

            // Introductory prices keyed by store-specific product id, used when building
            // SubscriptionManager objects.
            dictm_AppleExtensions = m_AppleExtensions.GetIntroductoryPriceDictionary();

            // On Apple platforms we need to handle deferred purchases caused by Apple's Ask to Buy feature.
            // On non-Apple platforms this will have no effect; OnDeferred will never be called.
            foreach (var product in controller.products.all)
            {
                // Only purchasable subscriptions that already have a receipt are cached.
                if (product.availableToPurchase && product.receipt != null &&
                    product.definition.type == ProductType.Subscription)
                {
                    // No introductory price entry for this product gives null info.
                    var info = product == null ||
                               !dictm_AppleExtensions.ContainsKey(product.definition.storeSpecificId)
                        ? null
                        : dictm_AppleExtensions[product.definition.storeSpecificId];
                    SubscriptionManager pro = new SubscriptionManager(product, info);
                    pro.getSubscriptionInfo();
                    subscriptionProductsList.Add(pro);
                }
            }

            m_AppleExtensions.RestoreTransactions((result) => { });
        }

        public string GetPurchasePrice(string id)
        {
            if (IsInitialized())
            {
                if (Singleton<GameManager>.Instance.IsFakeShop)
                {
                    // Fake-shop mode returns a fixed price string.
                    return "99.99 $";
                }

                Product product = m_StoreController.products.WithID(id);

                if (product != null)
                {
                    return product.metadata.localizedPriceString;
                }

                // Unknown ids and a store that is not ready both give an empty string.
                return "";
            }

            return "";
        }

        public string GetPurchaseTitle(string id)
        {
            if (IsInitialized())
            {
                string productName = "";
                if (Singleton<GameManager>.Instance.IsFakeShop)
                {
                    PurchaseInfo purchase = FindPurchase(id);
                    if (purchase != null)
                    {
                        productName = purchase.productTitle;
                    }
                    else
                    {
                        productName = "null";
                    }
                }
                else
                {
                    var product = m_StoreController.products.WithID(id);
                    if (product != null)
                    {
                        productName = product.metadata.localizedTitle;
                    }
                }

                // Drops the text from the parenthesis on, including the character before it:
                // "Coins Pack (My Game)" has '(' at 11, giving Substring(0, 10) = "Coins Pack".
                var index = productName.IndexOf('(');
                if (index != -1)
                {


                    return productName.Substring(0, index - 1);
                }

                return productName;
            }

            return "";
        }

        /// <summary>
        /// Linear search on productId; returns the first match or null.
        /// </summary>
        public PurchaseInfo FindPurchase(string id)
        {
            var index = Array.FindIndex(purchaseConfig.purchases, (purchase) => purchase.productId == id);
            if (index != -1)
            {
                return purchaseConfig.purchases[index];
            }

            return null;
        }

        /// <summary>
        /// The cache is filled lazily, only while empty and only with this product, so when the
        /// list already holds other products this id is not added and the result is false. Needs
        /// the store to be initialised, since the controller is used directly. Returns true only
        /// when isSubscribed reports Result.True.
        /// </summary>
        public bool CheckSubscription(string id)
        {
            if (subscriptionProductsList.Count <= 0)
            {
                Product product = m_StoreController.products.WithID(id);
                if (product.receipt != null && product.definition.type == ProductType.Subscription)
                {
                    var info = product == null ||
                               !dictm_AppleExtensions.ContainsKey(product.definition.storeSpecificId)
                        ? null
                        : dictm_AppleExtensions[product.definition.storeSpecificId];
                    SubscriptionManager pro = new SubscriptionManager(product, info);
                    pro.getSubscriptionInfo();
                    subscriptionProductsList.Add(pro);
                }
            }
            var purchase = FindPurchase(id);
            foreach (var subscriptionManager in subscriptionProductsList)
            {
                if (subscriptionManager.getSubscriptionInfo().getProductId() == purchase.productId)
                {
                    return subscriptionManager.getSubscriptionInfo().isSubscribed() == Result.True;
                }
            }

            return false;
        }

        /// <summary>
        /// Parses the unified receipt, which needs both Store and Payload. Google Play receipts
        /// must nest json, then developerPayload, with both trial keys present; Apple, Amazon and
        /// Mac store receipts are accepted as they are; any other store gives false.
        /// </summary>
        private bool checkIfProductIsAvailableForSubscriptionManager(string receipt)
        {
            var receipt_wrapper = (Dictionary<string, object>) MiniJson.JsonDecode(receipt);
            if (!receipt_wrapper.ContainsKey("Store") || !receipt_wrapper.ContainsKey("Payload"))
            {
                return false;
            }

            var store = (string) receipt_wrapper["Store"];
            var payload = (string) receipt_wrapper["Payload"];
            if (payload != null)
            {
                switch (store)
                {
                    case GooglePlay.Name:
                    {
                        var payload_wrapper = (Dictionary<string, object>) MiniJson.JsonDecode(payload);
                        if (!payload_wrapper.ContainsKey("json"))
                        {
                            return false;
                        }

                        var original_json_payload_wrapper =
                            (Dictionary<string, object>) MiniJson.JsonDecode((string) payload_wrapper["json"]);
                        if (original_json_payload_wrapper == null ||
                            !original_json_payload_wrapper.ContainsKey("developerPayload"))
                        {
                            return false;
                        }

                        var developerPayload_json =
                            (Dictionary<string, object>) MiniJson.JsonDecode((string) original_json_payload_wrapper[
                                "developerPayload"]);
                        if (developerPayload_json == null ||
                            !developerPayload_json.ContainsKey("is_free_trial") ||
                            !developerPayload_json.ContainsKey("has_introductory_price_trial"))
                        {
                            return false;
                        }

                        return true;
                    }
                    case AppleAppStore.Name:
                    case AmazonApps.Name:
                    case MacAppStore.Name:
                        return true;
                    default:
                        return false;
                }
            }

            return false;
        }

        private void BuyMoney(PurchaseInfo info)
        {
            int moneyValue = info.productValue;
            Singleton<DataManager>.Instance.AddMoney(moneyValue);
        }

        /// <summary>
        /// A special offer grants its money value and also removes ads.
        /// </summary>
        private void BuySpecialOffer(PurchaseInfo info)
        {
            int moneyValue = info.productValue;
            Singleton<DataManager>.Instance.AddMoney(moneyValue);
            BuyNoAds(info);
        }

        /// <summary>
        /// Saves the no-ads state in DataManager and applies it to the ad controller right away.
        /// </summary>
        private void BuyNoAds(PurchaseInfo info)
        {
            Singleton<DataManager>.Instance.DisableAds();
            AdmobController.Instance.RemoveAds();
        }
    }
}
