// Stand-in for Android.Content.Intent: action, data, target activity, flags and string extras.
using System;

namespace Android.Content
{
	[Flags]
	public enum ActivityFlags { ClearTop = 0x4000000, NewTask = 0x10000000 }

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";

		private Android.OS.Bundle extras;

		public Intent() { }
		public Intent(string action) { Action = action; }
		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
		public Intent(Context context, Type type) { Component = type; }

		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public Type Component { get; private set; }
		public ActivityFlags Flags { get; private set; }

		/// <summary>Null until an extra is put, as on Android.</summary>
		public Android.OS.Bundle Extras { get { return extras; } }

		public string GetStringExtra(string name) { return extras == null ? null : extras.GetString(name); }

		public Intent PutExtra(string name, string value)
		{
			if (extras == null)
				extras = new Android.OS.Bundle();
			extras.PutString(name, value);
			return this;
		}

		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

		/// <summary>
		/// Android gives "Intent { act=... dat=... }"; here the text is the action (else the target
		/// type's full name), then the data and each extra as key=value.
		/// </summary>
		public override string ToString()
		{
			string s = Action ?? (Component != null ? Component.FullName : "");
			if (Data != null)
				s += " " + Data;
			if (extras != null)
				foreach (var kv in extras.Values)
					s += " " + kv.Key + "=" + kv.Value;
			return s;
		}
	}
}
