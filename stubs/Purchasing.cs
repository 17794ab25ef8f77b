// Stands in for the app store's billing service (Unity IAP). It answers every purchase unpaid and
// owns nothing, unless a test's own call sets paid or owned; nothing else sets them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class BillingService
    {
        public static bool paid = false;
        public static List<string> owned = new List<string>();

        public static void Purchase(string product_id, Action<string, bool> on_result)
        {
            on_result(product_id, paid);
        }

        public static void Restore(Action<string> on_owned)
        {
            foreach (string product_id in owned)
            {
                on_owned(product_id);
            }
        }
    }
}
