// Stand-in for XNA's MediaPlayer: the game always has control of music playback (no user music plays here).
namespace Microsoft.Xna.Framework.Media
{
	public static class MediaPlayer
	{
		public static bool GameHasControl { get { return true; } }
	}
}
