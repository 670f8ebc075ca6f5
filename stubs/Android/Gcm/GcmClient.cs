// Stand-in for the Gcm.Client push component: registration makes an id from the sender and device ids and hands it to
// the app's service; the host's push messages reach the service's OnMessage. The service is found through the app's
// receiver, the type deriving GcmBroadcastReceiverBase<TService>.
using System;
using System.Linq;
using Android.App;
using Android.Content;

namespace Gcm.Client
{
	public static class Constants
	{
		public const string PERMISSION_GCM_INTENTS = "com.google.android.c2dm.permission.SEND";
		public const string INTENT_FROM_GCM_MESSAGE = "com.google.android.c2dm.intent.RECEIVE";
		public const string INTENT_FROM_GCM_REGISTRATION_CALLBACK = "com.google.android.c2dm.intent.REGISTRATION";
		public const string INTENT_FROM_GCM_LIBRARY_RETRY = "com.google.android.gcm.intent.RETRY";
	}

	public abstract class GcmBroadcastReceiverBase<TService> : BroadcastReceiver where TService : GcmServiceBase { }

	public abstract class GcmServiceBase : IntentService
	{
		protected GcmServiceBase(params string[] senderIds) { }

		protected abstract void OnRegistered(Context context, string registrationId);
		protected abstract void OnUnRegistered(Context context, string registrationId);
		protected abstract void OnMessage(Context context, Intent intent);
		protected abstract void OnError(Context context, string errorId);

		/// <summary>True: registration is retried.</summary>
		protected virtual bool OnRecoverableError(Context context, string errorId) { return true; }

		internal void Registered(string id) { OnRegistered(this, id); }
		internal void UnRegistered(string id) { OnUnRegistered(this, id); }
		internal void Message(Intent intent) { OnMessage(this, intent); }
	}

	public static class GcmClient
	{
		private static string registrationId;
		private static GcmServiceBase service;

		/// <summary>The device supports push: nothing to check here.</summary>
		public static void CheckDevice(Context context) { }

		/// <summary>The manifest is not read here: nothing to check.</summary>
		public static void CheckManifest(Context context) { }

		public static void Register(Context context, params string[] senderIds)
		{
			registrationId = "reg-" + string.Join(",", senderIds) + "-" + Host.DeviceId;
			Service().Registered(registrationId);
		}

		public static void UnRegister(Context context)
		{
			if (registrationId == null)
				return;
			string id = registrationId;
			registrationId = null;
			Service().UnRegistered(id);
		}

		public static bool IsRegistered(Context context) { return registrationId != null; }

		public static string GetRegistrationId(Context context) { return registrationId ?? ""; }

		internal static void Deliver(Intent intent) { Service().Message(intent); }

		private static GcmServiceBase Service()
		{
			if (service == null)
			{
				Type receiver = Host.App.GetTypes().First(t => t.BaseType != null && t.BaseType.IsGenericType
					&& t.BaseType.GetGenericTypeDefinition() == typeof(GcmBroadcastReceiverBase<>));
				service = (GcmServiceBase)Activator.CreateInstance(receiver.BaseType.GetGenericArguments()[0]);
			}
			return service;
		}
	}
}
