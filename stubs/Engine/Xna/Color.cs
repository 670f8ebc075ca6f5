// Stand-in for XNA's Color (RGBA bytes) and the small XNA enums the project uses (PlayerIndex, DisplayOrientation).
using System;

namespace Microsoft.Xna.Framework
{
	public struct Color
	{
		public byte R, G, B, A;
		public Color(int r, int g, int b, int a) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }
		public Color(int r, int g, int b) : this(r, g, b, 255) { }
		public static Color Black { get { return new Color(0, 0, 0); } }
	}

	public enum PlayerIndex { One, Two, Three, Four }

	[Flags]
	public enum DisplayOrientation { Default = 0, LandscapeLeft = 1, LandscapeRight = 2, Portrait = 4 }
}
