/*
 * Holds a PlayerId string on top of the fields inherited from BaseResult.
 */
using System;

namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
	public class RegisterResult : BaseResult
	{
		public String PlayerId { get; set; }
		
		public RegisterResult()
		{
		}
	}
}
