// Stand-in for Unity IAP's UnityEngine.Purchasing.CodelessIAPStoreListener: a store of the products in Resources/IAPProductCatalog.json, none of them paid (no receipt), so a purchase is declined.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class CodelessIAPStoreListener
    {
        private static CodelessIAPStoreListener instance;

        public IStoreController StoreController { get; private set; }

        public static CodelessIAPStoreListener Instance
        {
            get
            {
                if (instance == null)
                    instance = new CodelessIAPStoreListener();
                return instance;
            }
        }

        private CodelessIAPStoreListener()
        {
            TextAsset catalogFile = Resources.Load<TextAsset>("IAPProductCatalog");
            if (catalogFile == null)
                return;

            List<Product> products = new List<Product>();
            foreach (ProductCatalogItem item in JsonUtility.FromJson<ProductCatalog>(catalogFile.text).products)
                products.Add(new Product(new ProductDefinition(item.id), new ProductMetadata(item.defaultDescription.title)));

            if (products.Count > 0)
                StoreController = new LocalStoreController(new ProductCollection(products.ToArray()));
        }

        /// <summary>
        /// Buys the button's product: nothing is paid here, so the purchase completes only for a product that already
        /// holds a receipt, and is declined otherwise.
        /// </summary>
        public void InitiatePurchase(IAPButton button)
        {
            Product product = StoreController.products.WithID(button.productId);
            if (product.hasReceipt)
                button.onPurchaseComplete.Invoke(product);
            else
                button.onPurchaseFailed.Invoke(product, PurchaseFailureReason.PaymentDeclined);
        }

        /// <summary>
        /// For tests only: sets the receipt the store holds for productId, as a purchase would; null takes it away.
        /// Nothing in the game calls this.
        /// </summary>
        public static void SetReceiptForTest(string productId, string receipt)
        {
            Instance.StoreController.products.WithID(productId).receipt = receipt;
        }

        [Serializable]
        private class ProductCatalog
        {
            public List<ProductCatalogItem> products = new List<ProductCatalogItem>();
        }

        [Serializable]
        private class ProductCatalogItem
        {
            public string id;
            public LocalizedProductDescription defaultDescription = new LocalizedProductDescription();
        }

        [Serializable]
        private class LocalizedProductDescription
        {
            public string title;
        }

        private class LocalStoreController : IStoreController
        {
            public ProductCollection products { get; private set; }

            public LocalStoreController(ProductCollection products)
            {
                this.products = products;
            }
        }
    }
}
