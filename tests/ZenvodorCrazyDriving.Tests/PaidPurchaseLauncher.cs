using System.Collections.Generic;

namespace ZenvodorCrazyDriving.Tests
{
    /// <summary>
    /// Test-only start of the app: the test's own call marks the next purchase of each given store product paid (--paid) and
    /// the app's licence paid (--licensed), then the host example runs as usual (App.Start with paid or licensed). Nothing else
    /// can reach the billing stand-in's paid answers.
    /// </summary>
    public static class PaidPurchaseLauncher
    {
        public static int Main(string[] args)
        {
            var rest = new List<string>(args);
            int i = rest.IndexOf("--paid");
            if (i >= 0)
            {
                foreach (string product in rest[i + 1].Split(','))
                    Android.Billing.InAppBilling.MarkNextPurchasePaid(product);
                rest.RemoveRange(i, 2);
            }
            if (rest.Remove("--licensed"))
                Android.Billing.InAppBilling.MarkLicensePaid();
            return AndroidHost.Program.Main(rest.ToArray());
        }
    }
}
