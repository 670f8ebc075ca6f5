/*
 * Holds a PlayerName string on top of the fields inherited from BaseResult.
 */
using System;

namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
	public class UpdatePlayerResult : BaseResult
	{
		public String PlayerName { get; set; }
		public UpdatePlayerResult()
		{
		}
	}
}
