using System;
using Android.Util;
using Zenvodor.Common.Services.Store;
using Zenvodor.CrazyDrivingBase.Common.IFaces;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.CrazyDrivingBase.Scenes.IAP;

namespace Zenvodor.CrazyDrivingLite.MonoDroid
{
	/// <summary>
	/// In-app purchases over the phone's billing: lists the active products for the purchase
	/// layer and answers it when a purchase ends.
	/// </summary>
	public class IAPHandler : IIAPHandler
	{
		private IAPLayer iapLayer;

		public void SetIAPLayer(IAPLayer iapLayer)
		{
			this.iapLayer = iapLayer;
		}

		public void IAPStart(IAPLayer iapLayer)
		{
			this.iapLayer = iapLayer;
			var listing = StoreHelper.LoadListingInformationAsync(IAPHelper.GetActiveProductsIds());
			iapLayer.LoadListingInformationAsyncCompleted(listing, listing.Status);
		}

		public void IAPStop()
		{
			this.iapLayer = null;
		}

		public void IAPPurchaseProduct(ProductListingBase product)
		{
			try
			{
				var purchase = StoreHelper.RequestProductPurchaseAsync(product.ProductId);
				if (this.iapLayer != null)
					this.iapLayer.RequestProductPurchaseAsyncCompleted(purchase, purchase.Status);
			}
			catch (Exception ex)
			{
				Log.Error("GAME", ex.ToString());
			}
		}
	}
}
