/*
 * Holds the product id, name, price and receipt of an in-app purchase, and joins them into a
 * query-style string for submission.
 */
using Zenvodor.Common.Common;

namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
    public class IAPSubmitParams
    {
        public string ProductId;

        public string ProductName;

        public string ProductPrice;

        public string IapReceipt;

        public IAPSubmitParams()
        {
        }

        public string GetEncodedParams()
        {
            // Fields go in fixed a–d order, joined as they are. For example, id p1, name Coins,
            // price 0.99 and receipt r give "a=p1&b=Coins&c=0.99&d=r".
            return "a=" + this.ProductId + "&b=" + this.ProductName + "&c=" + this.ProductPrice + "&d=" + this.IapReceipt;
        }
    }
}
