/*
 * Builds the fixed catalogue of decals and derives their image names from their codes.
 * GetPurchasableDecals drops the ones a vehicle already has.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Domain;

namespace Zenvodor.CrazyDrivingBase.Engine
{
	public class DecalHelper
	{
		public static List<Decal> GetPurchasableDecals(Vehicle vehicle)
		{
			List<Decal> decals = GetAllDecals();

			// Walks backwards so RemoveAt does not shift entries that are still to be checked.
			// Matching relies on Decal's equality through List.Contains.
			for (int i = decals.Count - 1; i >= 0; i--)
			{
				if (vehicle.AvailableDecals.Contains(decals[i]))
				{
					decals.RemoveAt(i);
				}
			}

			return decals;
		}

		private static List<Decal> GetAllDecals()
		{
			List<Decal> result = new List<Decal>();

			// Produces 25 decals, "vin01" through "vin25". The "00" format pads single digits.
			for (int i = 1; i <= 25; i++)
			{
				result.Add(CreateDefaultDecal("vin" + i.ToString("00"), 250));
			}

			return result;
		}

		private static Decal CreateDefaultDecal(string code, int goldCost)
		{
			Decal decal = new Decal();
			decal.UniqueId = code;
			decal.Code = code;
			decal.GoldCost = goldCost;
			decal.PointsRequired = 0;
			// Must come after Code is assigned, because the image names are built from it.
			RestoreDecal(decal);
			decal.Rotation = 0.0f;
			decal.PosXPct = 0.0f;
			decal.PosYPct = 0.0f;
			decal.WidthPct = 0.0f;
			decal.HeightPct = 0.0f;
			decal.Opacity = 255;
			decal.Color = CCColor3B.White;

			return decal;
		}

		public static void RestoreDecals(List<Decal> decals)
		{
			foreach (Decal decal in decals)
			{
				RestoreDecal(decal);
			}
		}

		/// <summary>
		/// For code "vin03" the names are "parts/dec-show-vin03" for the shop and car show images
		/// and "parts/dec-game-vin03" in game. This lets stored decals regain their image names
		/// from the code alone.
		/// </summary>
		public static void RestoreDecal(Decal decal)
		{
			decal.ShopImageName = "parts/dec-show-" + decal.Code;
			decal.CarGameImageName = "parts/dec-game-" + decal.Code;
			decal.CarShowImageName = "parts/dec-show-" + decal.Code;
		}
	}
}
