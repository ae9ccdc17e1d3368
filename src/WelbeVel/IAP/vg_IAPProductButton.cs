/*
 * Shows one product from the purchase manager, picked by index, and starts its purchase when
 * clicked. It subscribes to the manager's events in Awake and forwards only those for its own
 * product, compared by reference, to its own events and to overridable hooks. isPurchasing blocks
 * repeat clicks until a success, a failure or any unrecognized purchase clears it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace WelbeVel.IAP
{
    public class vg_IAPProductButton : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// The index of the IAP item to use for the button
        /// </summary>
        public int IAPProductIndex = 0;

        /// <summary>
        /// The IAP product info
        /// </summary>
        public vg_IAPManagers.IAPProduct IAPProduct
        {
            get
            {
                if (Singleton<vg_IAPManagers>.instance == null)
                    return null;

                // Only the upper bound is checked: an index equal to or past the list's count
                // returns null.
                if (Singleton<vg_IAPManagers>.instance.products.Count <= IAPProductIndex)
                    return null;

                return Singleton<vg_IAPManagers>.instance.products[IAPProductIndex];
            }
        }
        [Space]
        /// <summary>
        /// Text set to READABLE_NAME of the said iap
        /// </summary>
        public Text readableNameText;
        /// <summary>
        /// Text set to PRICE of the said iap
        /// </summary>
        public Text priceText;

        /// <summary>
        /// If clicked, the product is purchasing now
        /// </summary>
        private bool isPurchasing = false;
        [Space]
        public OnProductPurchaseEvent onPurchase = new OnProductPurchaseEvent();
        public OnFailPurchaseProductEvent onFailPurchase = new OnFailPurchaseProductEvent();


        protected virtual void Awake()
        {
            vg_IAPManagers manager = Singleton<vg_IAPManagers>.instance;

            // Listeners are added only if the manager and the product exist at Awake; otherwise
            // this button never hears purchase results.
            if (manager == null || IAPProduct == null)
                return;

            //add listeners to events in Singleton
            manager.onPurchase.AddListener(OnProductPurchase);
            manager.onFailPurchase.AddListener(OnFailPurchaseProduct);
            // Any unrecognized purchase clears the flag, whatever its product.
            manager.onUnrecognizedPurchase.AddListener((a, b) => { isPurchasing = false; });

            if (readableNameText != null)
            {
                readableNameText.text = IAPProduct.readableName;
            }
            if (priceText != null)
            {
                priceText.text = IAPProduct.price.ToString();
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IAPProduct != null && isPurchasing == false)
            {
                isPurchasing = true;
                Singleton<vg_IAPManagers>.instance.BuyProduct(IAPProduct);
            }
        }

        protected void OnProductPurchase(vg_IAPManagers.IAPProduct product)
        {
            if (IAPProduct == product)
            {
                // The button's own event needs a click from this button, but the ProductPurchase
                // hook runs for any successful purchase of the same product.
                if (onPurchase != null && isPurchasing)
                {
                    onPurchase.Invoke(product);
                }

                ProductPurchase(product);
                isPurchasing = false;
            }
        }

        protected void OnFailPurchaseProduct(string errorMessage, vg_IAPManagers.IAPProduct product)
        {
            // Failures, unlike successes, are ignored unless this button started the purchase.
            if (IAPProduct == product && isPurchasing)
            {
                if (onFailPurchase != null)
                {
                    onFailPurchase.Invoke(errorMessage, product);
                }

                FailPurchaseProduct(errorMessage, product);
                isPurchasing = false;
            }
        }

        /// <summary>
        /// Empty hooks for subclasses, called after the matching event.
        /// </summary>
        protected virtual void ProductPurchase(vg_IAPManagers.IAPProduct product)
        {
        }


        protected virtual void FailPurchaseProduct(string errorMessage, vg_IAPManagers.IAPProduct product)
        {
        }
    }
}
