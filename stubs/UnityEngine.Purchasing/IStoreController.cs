// Stand-in for Unity IAP's UnityEngine.Purchasing.IStoreController: the store's products.
namespace UnityEngine.Purchasing
{
    public interface IStoreController
    {
        ProductCollection products { get; }
    }
}
