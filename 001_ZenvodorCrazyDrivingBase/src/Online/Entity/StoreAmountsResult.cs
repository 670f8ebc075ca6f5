/*
 * Adds no members to BaseResult; only its type sets it apart.
 */
namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
	public class StoreAmountsResult : BaseResult
	{
		public StoreAmountsResult()
		{
		}
	}
}
