// Stand-in for the app store's billing, not a store: it answers as for a player who has paid
// nothing. Nothing is owned, a restore succeeds with nothing restored, product info loads with
// nothing owned, and every purchase fails.
using System;
using HyperCasual.Store.Purchase;

namespace Billing
{
    public class StoreBilling : IPurchaseAdapter
    {
        public ProductInfo GetProductInfo(string unityProductId)
        {
            return new ProductInfo { UnityProductId = unityProductId, IsOwned = false };
        }

        public void LoadProductInfo(string unityProductId, Action<ProductInfo> onSuccess, Action<ProductInfo, PurchaseManager.Error> onFailure)
        {
            onSuccess(GetProductInfo(unityProductId));
        }

        public void LoadProductsInfo(Action<ProductInfo[]> onSuccess, Action<PurchaseManager.Error> onFailure)
        {
            onSuccess(new ProductInfo[0]);
        }

        public void Purchase(string unityProductId, Action<ProductInfo> onSuccess, Action<ProductInfo, PurchaseManager.Error> onFailure)
        {
            onFailure(GetProductInfo(unityProductId), PurchaseManager.Error.PurchaseFailed);
        }

        public void RestorePurchases(Action onSuccess, Action<PurchaseManager.Error> onFailure)
        {
            onSuccess();
        }
    }
}
