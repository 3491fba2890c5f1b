// Stand-in for Unity IAP's UnityEngine.Purchasing.IAPButton and PurchaseFailureReason: a codeless buy button; a click of its Button asks CodelessIAPStoreListener to buy productId.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
    [RequireComponent(typeof(Button))]
    public class IAPButton : MonoBehaviour
    {
        [Serializable]
        public class OnPurchaseCompletedEvent : UnityEvent<Product> { }

        [Serializable]
        public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }

        public string productId;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        void Awake()
        {
            GetComponent<Button>().onClick.AddListener(() => CodelessIAPStoreListener.Instance.InitiatePurchase(this));
        }
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }
}
