/*
 * Receives Google Cloud Messaging callbacks through Gcm.Client's GcmServiceBase, registered for
 * the sender IDs held by GcmBroadcastReceiver. Registration, unregistration and error events are
 * forwarded to NotificationsContext.Engine when it is set, and are silently dropped otherwise. An
 * incoming message is read from its "message", "title" and "ticker" extras, and blanks are filled
 * with fixed defaults. The message text is then handed to the engine, and a status-bar
 * notification is posted that reopens MainActivity.
 */
using System;
using Android.App;
using Android.Content;
using Zenvodor.Common.Services.Game.Notifications;

namespace Zenvodor.CrazyDrivingLite.MonoDroid
{
	[global::Android.App.Service]
	public class GcmService : Gcm.Client.GcmServiceBase
	{	
		/// <summary>
		/// Android replaces a notification posted with the same ID, so each new push overwrites the
		/// previous one instead of stacking.
		/// </summary>
		private const int GAME_NOTIFICATION_ID = 1;

		public GcmService ():
		base(GcmBroadcastReceiver.SENDER_IDS) {
		}
		
		protected override void OnRegistered (global::Android.Content.Context context, string registrationId)
		{
			if (NotificationsContext.Engine != null)
				NotificationsContext.Engine.ServiceRegistred (registrationId);
		}
		
		protected override void OnUnRegistered (global::Android.Content.Context context, string registrationId)
		{
			if (NotificationsContext.Engine != null)
				NotificationsContext.Engine.ServiceUnegistred (registrationId);
		}
		
		protected override void OnMessage (global::Android.Content.Context context, global::Android.Content.Intent intent)
		{
			try{
				// Pushes that arrive before the engine is set, or that carry no extras, produce
				// neither an engine call nor a notification.
				if (NotificationsContext.Engine != null && intent != null && intent.Extras != null) {
					string message = "";
					string ticker = "";
					string title = "";
					if (intent.Extras.ContainsKey("message")) {
						message = intent.GetStringExtra ("message");
					}
					if (intent.Extras.ContainsKey ("title")) {
						title = intent.GetStringExtra ("title");
					}
					if (intent.Extras.ContainsKey ("ticker")) {
						ticker = intent.GetStringExtra ("ticker");
					}
					// A missing extra and an empty extra are treated the same. For example, a push
					// carrying only "message" still gets the default ticker and title.
					if (string.IsNullOrEmpty (ticker)) {
						ticker = "Received results!";
					}
					if (string.IsNullOrEmpty (title)) {
						title = "Tuning Cars Racing";
					}
					if (string.IsNullOrEmpty (message)) {
						message = "Received results!";
					}					
					if (!string.IsNullOrEmpty (message)) {
						Zenvodor.Common.Services.Game.Notifications.NotificationsContext.Engine.ServiceReceivedMessage (message);
						showNotification (context, ticker, title, message);
						}
					}
				} catch (Exception e){
				// Any failure while handling the message is written to the console and swallowed
				// rather than rethrown.
				Console.WriteLine ("Error:" + e);
			}
		}
		
		private void showNotification(Context ctx, string ticker, string title, string message) {
			NotificationManager notificationManager = (NotificationManager)ctx.GetSystemService(Context.NotificationService);
			if (notificationManager != null) {
				Android.App.Notification notification = new Android.App.Notification();
				// AutoCancel dismisses the notification once the user taps it.
				notification.Flags = NotificationFlags.AutoCancel;
				notification.Defaults = NotificationDefaults.All;
				notification.Icon = Resource.Drawable.icon;
				notification.TickerText = new Java.Lang.String(ticker.ToCharArray());
				notification.When = Java.Lang.JavaSystem.CurrentTimeMillis();
				// The "navfrom" extra marks the launch as coming from a push. ClearTop brings an
				// existing MainActivity forward, and NewTask allows starting an activity from a
				// service.
				Intent notificationIntent = new Intent(this, typeof(MainActivity));
				notificationIntent.PutExtra("navfrom", "push");
				notificationIntent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
				// CancelCurrent replaces any earlier pending intent with request code 0, so the
				// tapped notification carries the current intent.
				PendingIntent pendingIntent = PendingIntent.GetActivity(ctx, 0, notificationIntent, PendingIntentFlags.CancelCurrent);
				notification.SetLatestEventInfo(ctx, title, message, pendingIntent);
				notificationManager.Notify(GAME_NOTIFICATION_ID, notification);
			}
		}
		
		protected override bool OnRecoverableError (Android.Content.Context context, string errorId)
		{
			Console.WriteLine ("RECOVERABLE ERROR: " + errorId);
			// The error ID is logged, and the base class decides whether registration is retried.
			return base.OnRecoverableError (context, errorId);
		}

		/// <summary>
		/// Unrecoverable errors are only reported to the engine; nothing here retries registration.
		/// </summary>
		protected override void OnError (global::Android.Content.Context context, string errorId)
		{
			if (NotificationsContext.Engine != null)
				NotificationsContext.Engine.ServiceError (errorId);
		}
	}
}
