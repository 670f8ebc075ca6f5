// Stand-in for XNA's GameTime: total and elapsed time of a frame.
using System;

namespace Microsoft.Xna.Framework
{
	public class GameTime
	{
		public GameTime() { }
		public GameTime(TimeSpan totalGameTime, TimeSpan elapsedGameTime) { TotalGameTime = totalGameTime; ElapsedGameTime = elapsedGameTime; }
		public TimeSpan TotalGameTime { get; set; }
		public TimeSpan ElapsedGameTime { get; set; }
	}
}
