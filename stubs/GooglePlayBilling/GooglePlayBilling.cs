// Stand-in for Google Play's in-app billing service: a billing service, not rebuilt. Billing is
// supported, nothing is owned and a purchase does not complete (the user does not pay), unless a
// test's own call makes a product owned.
using System;
using System.Collections.Generic;

public static class GooglePlayBilling
{
    static readonly HashSet<string> _owned = new HashSet<string>();
    static int _orders;

    public static bool billingSupported = true;

    /// <summary>
    /// A test's own call: the store knows the user owns this product.
    /// </summary>
    public static void SetOwned(string sku, bool owned)
    {
        if (owned) _owned.Add(sku);
        else _owned.Remove(sku);
    }

    public static bool IsOwned(string sku) { return _owned.Contains(sku); }

    /// <summary>
    /// Answers the purchase: done(true, orderId) when the product is owned by then, else
    /// done(false, reason).
    /// </summary>
    public static void Purchase(string sku, Action<bool, string> done)
    {
        bool paid = billingSupported && _owned.Contains(sku);
        Console.WriteLine("[store] " + sku + (paid ? ": purchased" : ": payment not completed"));
        if (!billingSupported) done(false, "Billing unavailable");
        else if (paid) done(true, "order." + (++_orders));
        else done(false, "Payment not completed");
    }
}
