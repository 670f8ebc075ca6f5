// Stand-in for Xamarin.Android's Java.Lang types (Object, Throwable, Exception, String, JavaSystem), as the app calls them.
namespace Java.Lang
{
	/// <summary>Base of the Android types (a Java object in Xamarin).</summary>
	public class Object { }

	/// <summary>A Java exception seen from C#.</summary>
	public class Throwable : System.Exception { }

	public class Exception : Throwable { }

	public interface ICharSequence { }

	public sealed class String : Object, ICharSequence
	{
		private readonly string value;
		public String(char[] chars) { value = new string(chars); }
		public override string ToString() { return value; }
	}

	public static class JavaSystem
	{
		public static long CurrentTimeMillis() { return System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
	}
}
