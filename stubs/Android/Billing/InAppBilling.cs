// Stand-in for the store's in-app billing: lists products from billing-catalogue.txt (beside the app), answers every
// purchase unpaid (cancelled) unless a test's own call marked it paid (MarkNextPurchasePaid), and reports the app licence
// as a trial unless a test's own call marked it paid (MarkLicensePaid).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Android.Billing
{
	public class BillingProduct
	{
		public string ProductId { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string Price { get; set; }
	}

	public static class InAppBilling
	{
		static bool licensePaid;

		/// <summary>The app's licence is a trial until it is paid.</summary>
		public static bool IsTrial { get { return !licensePaid; } }

		/// <summary>For tests only: the app's licence is paid (no trial).</summary>
		public static void MarkLicensePaid()
		{
			licensePaid = true;
		}

		/// <summary>The catalogue's products among the asked ids (lines "id|name|description|price").</summary>
		public static List<BillingProduct> GetProducts(IEnumerable<string> productIds)
		{
			var ids = new HashSet<string>(productIds);
			var list = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "billing-catalogue.txt"))
				.Select(l => l.Split('|')).Where(f => f.Length == 4 && ids.Contains(f[0]))
				.Select(f => new BillingProduct { ProductId = f[0], Name = f[1], Description = f[2], Price = f[3] }).ToList();
			foreach (var p in list)
				Console.WriteLine("billing: product " + p.ProductId + " \"" + p.Name + "\" " + p.Price);
			return list;
		}

		static readonly Dictionary<string, string> paidNext = new Dictionary<string, string>();

		/// <summary>Returns the receipt of a paid purchase, or null when it was not paid (cancelled).</summary>
		public static string Purchase(string productId)
		{
			string receipt;
			if (paidNext.TryGetValue(productId, out receipt))
				paidNext.Remove(productId);
			Console.WriteLine("billing: purchase " + productId + (receipt != null ? " paid" : " cancelled"));
			return receipt;
		}

		/// <summary>For tests only: the next purchase of the product is paid. Returns its receipt.</summary>
		public static string MarkNextPurchasePaid(string productId)
		{
			string receipt = "receipt-" + productId + "-" + Guid.NewGuid().ToString("N");
			paidNext[productId] = receipt;
			return receipt;
		}
	}
}
