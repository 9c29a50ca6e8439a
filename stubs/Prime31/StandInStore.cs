// Stand-in only (not Prime31 API): the store's side of billing, for tests that pay for a purchase.
using System.Collections.Generic;

namespace Prime31.StandIn
{
    /// <summary>
    /// What the player and the store do: by default no purchase is paid; a test's call has the store take the
    /// payment for one purchase of a product.
    /// </summary>
    public static class Store
    {
        static readonly List<string> _paidProducts = new List<string>();

        /// <summary>The app starts afresh: nothing paid, no one listening to the billing events.</summary>
        public static void Reset()
        {
            _paidProducts.Clear();
            GoogleIABManager.Reset();
        }

        /// <summary>The player pays for the next purchase of this product.</summary>
        public static void PayFor(string sku)
        {
            _paidProducts.Add(sku);
        }

        internal static bool TakePayment(string sku)
        {
            return _paidProducts.Remove(sku);
        }
    }
}
