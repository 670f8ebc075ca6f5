using System.Collections.Generic;
using Android.Billing;

namespace Zenvodor.Common.Services.Store
{
    /// <summary>
    /// The app's store, over the phone's in-app billing: the app licence, product listings and
    /// purchases, each answered as a finished store operation.
    /// </summary>
    public static class StoreHelper
    {
        public static bool IsStoreEnabled
        {
            get { return true; }
        }

        /// <summary>
        /// The app's own licence as the store reports it (a trial or not).
        /// </summary>
        public static LicenseInformationBase LicenseInformation
        {
            get { return new LicenseInformationBase { IsTrial = InAppBilling.IsTrial }; }
        }

        public static List<ProductListingBase> GetPurchasableProducts(ListingInformationBase listingInformation)
        {
            return new List<ProductListingBase>(listingInformation.ProductListings.Values);
        }

        /// <summary>
        /// The store's listings of the asked products (those it sells).
        /// </summary>
        public static IAsyncOperationBase<ListingInformationBase> LoadListingInformationAsync(IEnumerable<string> productIds)
        {
            var listing = new ListingInformationBase();
            foreach (var product in InAppBilling.GetProducts(productIds))
            {
                listing.ProductListings[product.ProductId] = new ProductListingBase
                {
                    ProductId = product.ProductId,
                    Name = product.Name,
                    Description = product.Description,
                    FormattedPrice = product.Price
                };
            }
            return new StoreAsyncOperation<ListingInformationBase>(listing, StoreAsyncStatus.Completed);
        }

        /// <summary>
        /// Completed with the receipt when the purchase was paid, Canceled otherwise.
        /// </summary>
        public static IAsyncOperationBase<string> RequestProductPurchaseAsync(string productId)
        {
            string receipt = InAppBilling.Purchase(productId);
            return new StoreAsyncOperation<string>(receipt, receipt != null ? StoreAsyncStatus.Completed : StoreAsyncStatus.Canceled);
        }
    }
}
