/*
 * Result type for store data transfers, with nothing added to BaseResult.
 */
namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
    public class StoreDataTransferResult : BaseResult
    {
        #region Constructors
        public StoreDataTransferResult()
        {
        }
        #endregion
    }
}
