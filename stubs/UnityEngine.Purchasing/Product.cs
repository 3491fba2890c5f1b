// Stand-in for Unity IAP's UnityEngine.Purchasing.Product, ProductCollection, ProductDefinition and ProductMetadata: a store product and whether the store holds a receipt for it.
using System;

namespace UnityEngine.Purchasing
{
    public class Product
    {
        /// <summary>
        /// This field is internal in this stub, while Unity IAP exposes receipt as a public
        /// read-only property of Product.
        /// </summary>
        internal string receipt;

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }

        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }

        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; private set; }

        internal ProductCollection(Product[] products)
        {
            all = products;
        }

        public Product WithID(string id)
        {
            return Array.Find(all, p => p.definition.id == id);
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }

        internal ProductDefinition(string id)
        {
            this.id = id;
        }
    }

    public class ProductMetadata
    {
        public string localizedTitle { get; private set; }

        internal ProductMetadata(string localizedTitle)
        {
            this.localizedTitle = localizedTitle;
        }
    }
}
