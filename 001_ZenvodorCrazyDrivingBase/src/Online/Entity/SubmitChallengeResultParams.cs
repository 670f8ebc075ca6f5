/*
 * Holds a challenge and the result data for it. GetEncodedParams joins them into a query string
 * keyed a through g.
 */
using System;
using Microsoft.Xna.Framework;

namespace Zenvodor.CrazyDrivingBase.Online.Entity {
	public class SubmitChallengeResultParams
	{
		public OnlineChallenge Challenge;
		public long ResultValue;
		public String VehicleCode;
		public String VehicleConfigData;
		public String TuningConfigName;
		public String TuningConfigData;

		public SubmitChallengeResultParams(OnlineChallenge challenge)
		{
			Challenge = challenge;
		}
		
		public String GetEncodedParams() {
			// Challenge must not be null. Null string fields are concatenated as empty text, so
			// their keys still appear.
			return "a="+Challenge.ChallengeId+ "&b="+Challenge.MyChallengePlayerId+"&c="+ResultValue
			 + "&d="+VehicleCode + "&e="+ VehicleConfigData + "&f="+TuningConfigName + "&g="+TuningConfigData;
		}
	}
}
