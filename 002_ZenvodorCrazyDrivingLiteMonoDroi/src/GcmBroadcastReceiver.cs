using Android.App;
using Android.Content;
using Gcm.Client;

namespace Zenvodor.CrazyDrivingLite.MonoDroid
{
	/// <summary>
	/// Receives the push intents and hands them to GcmService.
	/// </summary>
	[BroadcastReceiver(Permission = Constants.PERMISSION_GCM_INTENTS)]
	[IntentFilter(new string[] { Constants.INTENT_FROM_GCM_MESSAGE }, Categories = new string[] { "@PACKAGE_NAME@" })]
	[IntentFilter(new string[] { Constants.INTENT_FROM_GCM_REGISTRATION_CALLBACK }, Categories = new string[] { "@PACKAGE_NAME@" })]
	[IntentFilter(new string[] { Constants.INTENT_FROM_GCM_LIBRARY_RETRY }, Categories = new string[] { "@PACKAGE_NAME@" })]
	public class GcmBroadcastReceiver : GcmBroadcastReceiverBase<GcmService>
	{
		/// <summary>
		/// The push project number the app registers with.
		/// </summary>
		public static string[] SENDER_IDS = new string[] { "421687530955" };
	}
}
