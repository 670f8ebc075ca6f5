// Stand-in for Cocos2D's CCLog: writes engine log messages to the debug output.
namespace Cocos2D
{
	public static class CCLog
	{
		public static void Log(string message) { System.Diagnostics.Debug.WriteLine(message); }
	}
}
