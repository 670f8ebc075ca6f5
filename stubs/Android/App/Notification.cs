// Stand-in for Android's notifications (Notification, NotificationManager, PendingIntent): Notify prints the notification.
using System;
using Android.Content;

namespace Android.App
{
	[Flags]
	public enum NotificationFlags { AutoCancel = 16 }

	[Flags]
	public enum NotificationDefaults { All = -1 }

	[Flags]
	public enum PendingIntentFlags { CancelCurrent = 0x10000000 }

	public class Notification : Java.Lang.Object
	{
		public NotificationFlags Flags;
		public NotificationDefaults Defaults;
		public int Icon;
		public Java.Lang.ICharSequence TickerText;
		public long When;

		internal string Title, Text;
		internal PendingIntent ContentIntent;

		public void SetLatestEventInfo(Context context, string contentTitle, string contentText, PendingIntent contentIntent)
		{
			Title = contentTitle;
			Text = contentText;
			ContentIntent = contentIntent;
		}
	}

	public class NotificationManager : Java.Lang.Object
	{
		public void Notify(int id, Notification notification)
		{
			Console.WriteLine("notification " + id + ": " + notification.Title + ": " + notification.Text
				+ " (ticker: " + notification.TickerText + "; opens: " + notification.ContentIntent + ")");
		}
	}

	public class PendingIntent : Java.Lang.Object
	{
		private readonly Intent intent;
		private PendingIntent(Intent intent) { this.intent = intent; }

		/// <summary>
		/// Context, request code and flags are ignored, so each call gives a new object; Android
		/// reuses a matching pending intent, or cancels it first with CancelCurrent.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			return new PendingIntent(intent);
		}

		public override string ToString() { return intent.ToString(); }
	}
}
