/*
 * Builds a query-string fragment from two lists of stat changes. GetEncodedParams writes "&a=" and
 * the gold changes, then "&b=" and the points changes, joining each list's items with "|".
 * GetEncodedChange turns one change into six "#"-separated fields. The constructor keeps the lists
 * by reference, so later edits to them show in the output.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Zenvodor.CrazyDrivingBase.Domain;

namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
	public class StoreAmountsParams 
	{
		List<UserStatsChange> GoldChanges, PointsChanges;

		public StoreAmountsParams( List<UserStatsChange> goldChanges, List<UserStatsChange> pointsChanges )
		{
			this.GoldChanges = goldChanges;
			this.PointsChanges = pointsChanges;
		}
		
		public String GetEncodedParams()
		{
			String encodedParams = "";
			
			encodedParams += "&a=";
			for(int i = 0; i < GoldChanges.Count; i++)
			{
				encodedParams += GetEncodedChange( GoldChanges[i] );
				// There is no separator after the last item. An empty list leaves its key empty,
				// so two empty lists give "&a=&b=".
				if(i < GoldChanges.Count - 1 )
				{
					encodedParams += "|";
				}
			}

			encodedParams += "&b=";
			for(int i = 0; i < PointsChanges.Count; i++)
			{
				encodedParams += GetEncodedChange( PointsChanges[i] );
				if(i < PointsChanges.Count - 1 )
				{
					encodedParams += "|";
				}
			}

			return encodedParams;
		}

		private String GetEncodedChange( UserStatsChange change )
		{
			String encodedChange = "";

			encodedChange += change.ChangeId + "#";
			// Fixed 24-hour format in the invariant culture's calendar and separators, as the
			// server reads it.
			encodedChange += change.ChangeTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "#";
			encodedChange += change.ReasonCode + "#";
			encodedChange += change.RefEntityCode + "#";
			encodedChange += change.ChangeAmount + "#";
			// The flag goes out as "1" or "0", so an online change ends in "#1".
			encodedChange += (change.IsOnlineChange ? "1" : "0");

			return encodedChange;
		}
	}
}
