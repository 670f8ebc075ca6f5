/*
 * Declares what an IIAPHandler must do: attach to or start with an IAPLayer, stop, and purchase a
 * ProductListingBase.
 */
using Zenvodor.CrazyDrivingBase.Scenes.IAP;
using Zenvodor.Common.Services.Store;

namespace Zenvodor.CrazyDrivingBase.Common.IFaces
{
    public interface IIAPHandler
    {
        void SetIAPLayer(IAPLayer iapLayer);

        void IAPStart(IAPLayer iapLayer);

        void IAPStop();

        void IAPPurchaseProduct(ProductListingBase product);
    }
}
