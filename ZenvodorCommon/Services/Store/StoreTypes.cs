using System.Collections.Generic;

namespace Zenvodor.Common.Services.Store
{
    public enum StoreAsyncStatus
    {
        Completed,
        Canceled,
        Error
    }

    public interface IAsyncOperationBase<T>
    {
        StoreAsyncStatus Status { get; }

        T GetResults();
    }

    /// <summary>
    /// A store call that has finished, with its result (null unless it completed).
    /// </summary>
    internal class StoreAsyncOperation<T> : IAsyncOperationBase<T>
    {
        private readonly T result;

        public StoreAsyncOperation(T result, StoreAsyncStatus status)
        {
            this.result = result;
            this.Status = status;
        }

        public StoreAsyncStatus Status { get; private set; }

        public T GetResults()
        {
            return result;
        }
    }

    public class ProductListingBase
    {
        public string ProductId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string FormattedPrice { get; set; }
    }

    /// <summary>
    /// A cross-promotion entry shown in the store list but not sold through the store.
    /// </summary>
    public class GameProductsListing : ProductListingBase
    {
    }

    public class ListingInformationBase
    {
        public ListingInformationBase()
        {
            this.ProductListings = new Dictionary<string, ProductListingBase>();
        }

        public Dictionary<string, ProductListingBase> ProductListings { get; private set; }
    }

    public class ProductLicenseBase
    {
        public string ProductId { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// The app's licence (trial or not) and one licence per in-app product.
    /// </summary>
    public class LicenseInformationBase
    {
        public LicenseInformationBase()
        {
            this.ProductLicenses = new Dictionary<string, ProductLicenseBase>();
        }

        public bool IsTrial { get; set; }
        public Dictionary<string, ProductLicenseBase> ProductLicenses { get; private set; }
    }
}
