// Stand-in for the app store's billing service, which no machine here can reach: it is available
// and answers every purchase unpaid.
namespace UnityEngine.Purchasing
{
    public static class BillingService
    {
        public static bool IsAvailable => true;

        /// <summary>Whether the store was paid for the product: never, here.</summary>
        public static bool Purchase(string productId) => false;
    }
}
