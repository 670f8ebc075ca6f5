// Stand-in for Android.OS.Bundle: a key/value store of strings (intent extras, saved state).
using System.Collections.Generic;

namespace Android.OS
{
	public class Bundle : Java.Lang.Object
	{
		internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();

		public bool ContainsKey(string key) { return Values.ContainsKey(key); }
		public string GetString(string key) { string v; return Values.TryGetValue(key, out v) ? v : null; }
		public void PutString(string key, string value) { Values[key] = value; }
	}
}
