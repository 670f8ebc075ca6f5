// Stand-in for the Android system's part in running the app: the host (examples/AndroidHost) sets the data folder and
// device id, starts the launcher activity, drives its lifecycle and hands it push messages.
using System;
using System.Linq;
using System.Reflection;

namespace Android.App
{
	public static class Host
	{
		/// <summary>The app's private files folder (Context.FilesDir).</summary>
		public static string DataDir { get; private set; } = "appdata";

		/// <summary>The device id that Settings.Secure reports as AndroidId.</summary>
		public static string DeviceId { get; private set; } = "a1b2c3d4e5f60718";

		/// <summary>The app assembly passed to Start (where the push service is looked up).</summary>
		public static Assembly App { get; private set; }

		public static Activity Activity { get; private set; }

		public static void Configure(string dataDir, string deviceId)
		{
			if (dataDir != null) DataDir = dataDir;
			if (deviceId != null) DeviceId = deviceId;
		}

		/// <summary>Creates the activity marked [Activity(MainLauncher = true)] in the app and runs OnCreate(null), OnResume.</summary>
		public static Activity Start(Assembly app)
		{
			App = app;
			Type type = app.GetTypes().First(t => t.GetCustomAttributes(typeof(ActivityAttribute), false)
				.Cast<ActivityAttribute>().Any(a => a.MainLauncher));
			Activity = (Activity)Activator.CreateInstance(type);
			Activity.Create(Activity);
			Activity.Resume(Activity);
			return Activity;
		}

		/// <summary>The app is closed: OnPause, then OnDestroy.</summary>
		public static void Quit()
		{
			Activity.Pause(Activity);
			Activity.Destroy(Activity);
		}

		/// <summary>A push message arrives: the app's push service gets an intent with the extra "message".</summary>
		public static void Push(string message)
		{
			Gcm.Client.GcmClient.Deliver(new Android.Content.Intent(Gcm.Client.Constants.INTENT_FROM_GCM_MESSAGE).PutExtra("message", message));
		}
	}
}
