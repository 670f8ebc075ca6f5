/*
 * Outcome fields shared by the online result types that derive from it: success, cancellation, and
 * an error flag with its code and message.
 */
namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
    public class BaseResult
    {
        public bool IsOk { get; set; }
        public bool IsCancelled { get; set; }
        public bool HasError { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
