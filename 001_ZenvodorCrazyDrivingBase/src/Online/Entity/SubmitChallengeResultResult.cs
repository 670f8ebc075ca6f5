/*
 * Adds two flags, IsExpired and IsChallengeClosed, on top of BaseResult.
 */
namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
	public class SubmitChallengeResultResult : BaseResult
	{
		public bool IsExpired { get; set; }
		public bool IsChallengeClosed { get; set; }
		public SubmitChallengeResultResult()
		{
		}
	}
}
