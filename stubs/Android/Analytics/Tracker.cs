// Stand-in for the analytics SDK: records and prints the views the app reports.
using System;
using System.Collections.Generic;

namespace Android.Analytics
{
	public static class Tracker
	{
		public static readonly List<string> Views = new List<string>();

		public static void TrackView(string name)
		{
			Views.Add(name);
			Console.WriteLine("analytics: view " + name);
		}
	}
}
