/*
 * Handles in-app purchase products. It cleans up store names, maps product ids to icon names and
 * gold amounts, credits purchased gold to the user's stats, and filters store listings down to the
 * ids this build offers. The active list adds the ads product only for the free version.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Cocos2D;
using Zenvodor.Common.Services.Store;
using Zenvodor.CrazyDrivingBase.Domain;

namespace Zenvodor.CrazyDrivingBase.Engine
{
	public class IAPHelper
	{
		public static bool CheckForPendingProducts()
		{
			bool gotNewGold = false;

			return gotNewGold;
		}

		public static string GetProductName(ProductListingBase product)
		{
			// A null name becomes "???". Text from the first "(" on is dropped when "(" is not the
			// first character, so "Gold Pack (Game)" becomes "Gold Pack".
			string result = product.Name;
			if (result == null) result = "???";
			else if (result.IndexOf("(") > 0) result = result.Substring(0, result.IndexOf("(")).Trim();
			return result;
		}

		public static string GetProductIcon(ProductListingBase product)
		{
			// Icon names are the ids upper-cased without underscores. Any id not listed, such as
			// ctr_gld_009 or the gm_ ids, returns null.
			if (product.ProductId == "ctr_gld_001") return "CTRGLD001";
			if (product.ProductId == "ctr_gld_002") return "CTRGLD002";
			if (product.ProductId == "ctr_gld_003") return "CTRGLD003";
			if (product.ProductId == "ctr_gld_004") return "CTRGLD004";
			if (product.ProductId == "ctr_gld_005") return "CTRGLD005";
			if (product.ProductId == "ctr_gld_006") return "CTRGLD006";
			if (product.ProductId == "ctr_gld_007") return "CTRGLD007";
			if (product.ProductId == "ctr_gld_008") return "CTRGLD008";
			if (product.ProductId == "ctr_gld_010") return "CTRGLD010";
			if (product.ProductId == "ctr_gld_011") return "CTRGLD011";
			if (product.ProductId == "ctr_gld_012") return "CTRGLD012";
			if (product.ProductId == "ctr_ads_001") return "CTRADS001";
			return null;
		}

		public static void ApplyProduct(string productId)
		{
			// Amount stays 0 for ids without a gold value, such as ctr_ads_001. Those ids change
			// nothing and trigger no save.
			int amount = 0;
			if (productId == "ctr_gld_010") amount = 20000;
			else if (productId == "ctr_gld_011") amount = 50000;
			else if (productId == "ctr_gld_012") amount = 125000;
			else if (productId == "ctr_gld_001") amount = 5000;
			else if (productId == "ctr_gld_002") amount = 7500;
			else if (productId == "ctr_gld_003") amount = 10000;
			else if (productId == "ctr_gld_004") amount = 20000;
			else if (productId == "ctr_gld_005") amount = 30000;
			else if (productId == "ctr_gld_006") amount = 50000;
			else if (productId == "ctr_gld_007") amount = 75000;
			else if (productId == "ctr_gld_008") amount = 100000;

			if (amount > 0)
			{
				// The gold change is saved right away, so a credited purchase is persisted before
				// the method returns.
				Zenvodor.CrazyDrivingBase.Common.CDContext.UserStats.ChangeGoldAmount("iap", productId, amount, true);
				Zenvodor.CrazyDrivingBase.Common.CDContext.UserStats.Save();
			}
		}

		public static List<string> GetActiveProductsIds()
		{
			List<string> prodIds = new List<string>();
			prodIds.Add("ctr_gld_010");
			prodIds.Add("ctr_gld_011");
			prodIds.Add("ctr_gld_012");
			prodIds.Add("ctr_gld_004");
			prodIds.Add("ctr_gld_006");
			prodIds.Add("ctr_gld_008");
			prodIds.Add("gm_aquest");
			prodIds.Add("gm_scall");
			prodIds.Add("gm_facebook");

			// The ad product is offered only when the app is not the paid version.
			if (!Zenvodor.CrazyDrivingBase.Common.CDContext.IsPaidAppVersion)
			{
				prodIds.Add("ctr_ads_001");
			}

			return prodIds;
		}

		/// <summary>
		/// Filters the list in place, going backwards so removals do not skip entries. Products
		/// whose id is not in the active list are removed.
		/// </summary>
		public static void RemoveInactiveProducts(List<ProductListingBase> products)
		{
			List<string> prodIds = GetActiveProductsIds();

			for (int i = products.Count - 1; i >= 0; i--)
			{
				if (!prodIds.Contains(products[i].ProductId))
				{
					products.RemoveAt(i);
				}
			}
		}
	}
}
