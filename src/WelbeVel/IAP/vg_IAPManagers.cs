using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace WelbeVel.IAP
{
    /// <summary>
    /// Basic Purchasing script with Functions for Purchasing, RestorePurchases, Product's Info retreiving.
    /// </summary>
    public class vg_IAPManagers : Singleton<vg_IAPManagers>,IStoreListener
    {
        /// <summary>
        /// Product info
        /// </summary>
        [System.Serializable]
        public class IAPProduct
        {
            public ProductType productType;
            /// <summary>
            /// The text-string for IAP item
            /// </summary>
            public string productID;
            /// <summary>
            /// The price shown next to "Buy this item" button.
            /// </summary>
            public float price;
            /// <summary>
            /// Name of the Product to be shown in UI
            /// </summary>
            public string readableName = "Money pack";
      
          
        }
        /// <summary>
        /// All Product info
        /// </summary>
        public List<IAPProduct> products = new List<IAPProduct>();
        /// <summary>
        /// Log purchasing msgs
        /// </summary>
        public bool showDebugLog = true;

        public OnProductPurchaseEvent onPurchase = new OnProductPurchaseEvent();

        public OnFailPurchaseProductEvent onFailPurchase = new OnFailPurchaseProductEvent();

        public onUnrecognizedPurchaseEvent onUnrecognizedPurchase = new onUnrecognizedPurchaseEvent();

        public onInitializeFailEvent onInitializeFail = new onInitializeFailEvent();

        /// <summary>
        /// This is called when the app starting by Unity.
        /// </summary>
        protected virtual void Start()
        {
            if (m_StoreController == null)
            {
                InitializePurchasing();
            }
        }
        /// <summary>
        /// If Initialized
        /// </summary>
        /// <returns></returns>
        private bool IsInitialized()
        {
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }
        /// <summary>
        /// Called on IAP initialize.
        /// </summary>
        private void InitializePurchasing()
        {
            if (IsInitialized())
            {
                return;
            }

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            foreach (var product in products)
            {
                builder.AddProduct(product.productID, product.productType,
                    new IDs { { product.productID, AppleAppStore.Name }, { product.productID, GooglePlay.Name } });
            }
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Buys the product with specified ID
        /// </summary>
        /// <param name="productID"></param>
        public void BuyProduct(string productID)
        {
            BuyProduct(products.FindIndex((p) => { return p.productID == productID; }));
        }
        /// <summary>
        /// Buys the product with specified index.
        /// </summary>
        /// <param name="index"></param>
        public void BuyProduct(int index)
        {
            BuyProduct(products[index]);
        }
        /// <summary>
        /// Buyh Product 
        /// </summary>
        /// <param name="iapProduct"></param>
        public void BuyProduct(IAPProduct iapProduct)
        {
            Product product = IsInitialized() ? m_StoreController.products.WithID(iapProduct.productID) : null;

       
            try
            {
                if (IsInitialized())
                {
                    if (product != null && product.availableToPurchase)
                    {
                        m_StoreController.InitiatePurchase(product);
                    }
                    else
                    {
                        FailPurchaseProduct("FAIL. Not purchasing product, either is not found or is not available for purchase", iapProduct);
                    }
                }
                else
                {
                    FailPurchaseProduct("FAIL. To initialize.", iapProduct);
                }
            }
            catch (System.Exception e)
            {
                FailPurchaseProduct("FAIL. Exception during purchase" + e, iapProduct);
            }
        }

        /// <summary>
        /// The product has been bought successfully, developers should give user that they paid the featrues.
        /// </summary>
        /// <param name="product"></param>
        protected virtual void ProductPurchase(IAPProduct product)
        {
            if (showDebugLog)
            {
                Debug.Log("-------- Purchasing product: " + product.productID + " --------");
            }
            if (onPurchase != null)
            {
                onPurchase.Invoke(product);
            }
        }
        /// <summary>
        /// Fails the purchase product.
        /// </summary>
        /// <param name="errorMessage">Error message.</param>
        /// <param name="product">Product.</param>
        protected virtual void FailPurchaseProduct(string errorMessage, IAPProduct product)
        {
            if (showDebugLog)
            {
                Debug.Log("--- FailPurchaseProduct:" + errorMessage + " product: " + product.productID + " --------");
            }
            if (onFailPurchase != null)
            {
                onFailPurchase.Invoke(errorMessage, product);
            }
        }
        /// <summary>
        /// UnrecognEds the purchase product.
        /// </summary>
        /// <param name="errorMessage">Error message.</param>
        /// <param name="productID">Product ID.</param>
        protected virtual void UnrecognizedPurchaseProduct(string errorMessage, string productID)
        {
            if (showDebugLog)
            {
                Debug.Log("--- UnrecognizedPurchaseProduct:" + errorMessage + " product: " + productID + " --------");
            }
            if (onUnrecognizedPurchase != null)
            {
                onUnrecognizedPurchase.Invoke(errorMessage, productID);
            }
        }
        /// 
        /// Callbacks
        /// 
        public virtual void InitializeFail(string errorMessage)
        {
            if (showDebugLog)
            {
                Debug.Log("Initialize Failed, FailureReason:" + errorMessage);
            }
            if (onInitializeFail != null)
            {
                onInitializeFail.Invoke(errorMessage);
            }
        }

        /// <summary>
        /// This is called when a purchase is successfully completed.
        /// </summary>
        /// <returns>The purchase.</returns>
        /// <param name="args">Args.</param>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {


            IAPProduct product = products.Find(p => p.productID == args.purchasedProduct.definition.id);

            if (product != null)
            {
                ProductPurchase(product);
            }
            else
            {
                UnrecognizedPurchaseProduct("ProcessPurchase: FAIL. Unrecognized product:", args.purchasedProduct.definition.id);
            }

            return PurchaseProcessingResult.Complete;
        }
        /// <summary>
        /// Tihs is called when a purchase fails.
        /// </summary>
        /// <param name="product">The product.</param>
        /// <param name="failureReason">The failure reason.</param>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            IAPProduct iapProduct = products.Find(p => p.productID == product.definition.id);
            FailPurchaseProduct("Fail to purchase product. PurchaseFailureReason:" + failureReason, iapProduct);
        }
        /// <summary>
        /// restore the consumed/expired IAP Items.
        /// </summary>
        public void RestorePurchases()
        {
            if (!IsInitialized())
            {
                Debug.Log("RestorePurchases FAIL. Not initialized.");

                return;
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                Debug.Log("RestorePurchases started ...");
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                apple.RestoreTransactions(
                    (result) =>
                {
                    Debug.Log("RestorePurchases continuing: " + result +
                            ". If no further messages, no purchases available to restore.");
                }
                );
            }
            else
            {
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }
        /// <summary>
        /// This is called when Unity IAP is ready to make purchases.
        /// </summary>
        /// <param name="controller">Controller.</param>
        /// <param name="extensions">Extensions.</param>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            if (showDebugLog)
            {
                Debug.Log("OnInitialized: PASS");
            }

            m_StoreController = controller;
            m_StoreExtensionProvider = extensions;
        }
        /// <summary>
        /// This is called when Unity IAP encounters an unrecoverable initialization error.
        /// </summary>
        /// <param name="error">Error.</param>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            InitializeFail(error.ToString());
        }

        private static IStoreController m_StoreController;          // The Unity Purchasing system.
        private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
    }
    /// <summary>
    /// On product purchase event.
    /// </summary>
    [System.Serializable]
    public class OnProductPurchaseEvent : UnityEngine.Events.UnityEvent<vg_IAPManagers.IAPProduct>
    {
    }
    /// <summary>
    /// On fail purchase product event.
    /// </summary>
    [System.Serializable]
    public class OnFailPurchaseProductEvent : UnityEngine.Events.UnityEvent<string, vg_IAPManagers.IAPProduct>
    {
    }
    /// <summary>
    /// On unrecognized product event.
    /// </summary>
    [System.Serializable]
    public class onUnrecognizedPurchaseEvent : UnityEngine.Events.UnityEvent<string, string>
    {
    }
    /// <summary>
    /// On initialize fail event
    /// </summary>
    [System.Serializable]
    public class onInitializeFailEvent : UnityEngine.Events.UnityEvent<string>
    {
    }
}
