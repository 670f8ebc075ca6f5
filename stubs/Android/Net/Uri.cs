// Stand-in for Android.Net.Uri: a parsed address carried by an intent (store or web page).
namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		private readonly string value;
		private Uri(string value) { this.value = value; }
		public static Uri Parse(string uriString) { return new Uri(uriString); }
		public override string ToString() { return value; }
	}
}
