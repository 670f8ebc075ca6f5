// Stand-in for Android.Provider.Settings.Secure: reports the host's device id as AndroidId.
namespace Android.Provider
{
	public static class Settings
	{
		public static class Secure
		{
			public const string AndroidId = "android_id";

			public static string GetString(Android.Content.ContentResolver resolver, string name)
			{
				return name == AndroidId ? Android.App.Host.DeviceId : null;
			}
		}
	}
}
