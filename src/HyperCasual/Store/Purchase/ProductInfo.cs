namespace HyperCasual.Store.Purchase
{
    /// <summary>
    /// What the store reports of one product.
    /// </summary>
    public class ProductInfo
    {
        public string UnityProductId;
        public bool IsOwned;
    }
}
