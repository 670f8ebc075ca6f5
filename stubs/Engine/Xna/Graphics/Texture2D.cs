// Stand-in for XNA's Texture2D: a loaded image's name and size (read from the PNG header); no pixels.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Graphics
{
	public class Texture2D
	{
		public Texture2D(GraphicsDevice graphicsDevice, int width, int height) { Width = width; Height = height; }

		public int Width { get; private set; }
		public int Height { get; private set; }
		public string Name { get; set; }

		/// <summary>Reads width and height from a PNG file's IHDR chunk.</summary>
		internal static Texture2D FromPngFile(string path, string name)
		{
			using (var f = File.OpenRead(path))
			{
				var h = new byte[24];
				if (f.Read(h, 0, 24) != 24 || h[1] != 'P' || h[2] != 'N' || h[3] != 'G')
					throw new InvalidDataException("Not a PNG file: " + path);
				return new Texture2D(null, ReadInt(h, 16), ReadInt(h, 20)) { Name = name };
			}
		}

		static int ReadInt(byte[] b, int i) { return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]; }
	}
}
