/*
 * Result of submitting an in-app purchase, carrying only the base outcome fields.
 */
namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
    public class IAPSubmitResult : BaseResult
    {
    }
}
