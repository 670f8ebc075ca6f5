// Stand-in for Android.Util.Log: writes to standard error.
using System;

namespace Android.Util
{
	/// <summary>
	/// Each method returns 0 here, where Android returns the number of bytes written.
	/// </summary>
	public static class Log
	{
		public static int Error(string tag, Java.Lang.Throwable tr, string msg)
		{
			Console.Error.WriteLine("E/" + tag + ": " + msg + " " + tr);
			return 0;
		}

		public static int Info(string tag, string msg)
		{
			Console.Error.WriteLine("I/" + tag + ": " + msg);
			return 0;
		}

		public static int Error(string tag, string msg)
		{
			Console.Error.WriteLine("E/" + tag + ": " + msg);
			return 0;
		}
	}
}
