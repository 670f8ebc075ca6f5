// Stand-in for Android.Content.Context: system services, the app's private files folder, starting activities.
using System;

namespace Android.Content
{
	public class Context : Java.Lang.Object
	{
		public const string NotificationService = "notification";

		/// <summary>The app's private files folder (the host's --data folder).</summary>
		public Java.IO.File FilesDir
		{
			get { return new Java.IO.File(System.IO.Directory.CreateDirectory(Android.App.Host.DataDir).FullName); }
		}

		public ContentResolver ContentResolver { get { return ContentResolver.Instance; } }

		/// <summary>The app's package: its assembly name in lower case, as the build names it by default.</summary>
		public string PackageName
		{
			get { return Android.App.Host.App == null ? null : Android.App.Host.App.GetName().Name.ToLowerInvariant(); }
		}

		public Java.Lang.Object GetSystemService(string name)
		{
			return name == NotificationService ? new Android.App.NotificationManager() : null;
		}

		/// <summary>No activity is opened here: the intent is printed on standard output.</summary>
		public virtual void StartActivity(Intent intent)
		{
			Console.WriteLine("intent: " + intent);
		}
	}

	/// <summary>Stand-in for the content resolver; only passed to Settings.Secure.</summary>
	public class ContentResolver : Java.Lang.Object
	{
		internal static readonly ContentResolver Instance = new ContentResolver();
	}
}
