// Stand-in for Android.App.Activity: the lifecycle calls the host makes, the content view, the intent that started it.
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
	public class Activity : Context
	{
		/// <summary>The intent the activity was started with (the launcher's, for the main activity).</summary>
		public Intent Intent { get; set; } = new Intent("android.intent.action.MAIN");

		/// <summary>The view set by SetContentView.</summary>
		public View ContentView { get; private set; }

		public virtual void SetContentView(View view) { ContentView = view; }

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnDestroy() { }

		/// <summary>For the host stand-in: run a lifecycle step of the activity.</summary>
		internal static void Create(Activity a) { a.OnCreate(null); }
		internal static void Resume(Activity a) { a.OnResume(); }
		internal static void Pause(Activity a) { a.OnPause(); }
		internal static void Destroy(Activity a) { a.OnDestroy(); }
	}
}
