// Stand-in for Cocos2D's CCRenderTexture: what is visited between Begin and End is kept out of the screen frame; SaveToStream writes a blank PNG of its size.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Cocos2D
{
	public enum CCImageFormat { Png }

	public class CCRenderTexture : CCNode
	{
		readonly int width, height;

		public CCRenderTexture(int width, int height)
		{
			this.width = width;
			this.height = height;
			ContentSize = new CCSize(width, height);
		}

		/// <summary>
		/// Begin and End only mark a capture in the draw manager, unlike Cocos2D, which draws into
		/// the texture, so SaveToStream never reflects what was drawn between them.
		/// </summary>
		public void Begin() { CCDrawManager.BeginCapture(); }
		public void End() { CCDrawManager.EndCapture(); }

		/// <summary>Writes a blank (white, greyscale) PNG of the texture's size.</summary>
		public void SaveToStream(Stream stream, CCImageFormat format)
		{
			var raw = new MemoryStream();
			int rowBytes = (width + 7) / 8;
			for (int y = 0; y < height; y++)
			{
				raw.WriteByte(0);
				for (int x = 0; x < rowBytes; x++) raw.WriteByte(0xFF);
			}
			var ihdr = new MemoryStream();
			WriteInt(ihdr, (uint)width); WriteInt(ihdr, (uint)height);
			ihdr.Write(new byte[] { 1, 0, 0, 0, 0 }, 0, 5);
			var idat = new MemoryStream();
			idat.WriteByte(0x78); idat.WriteByte(0x01);
			using (var z = new DeflateStream(idat, CompressionMode.Compress, true)) raw.WriteTo(z);
			WriteInt(idat, Adler32(raw.ToArray()));
			stream.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			WriteChunk(stream, "IHDR", ihdr.ToArray());
			WriteChunk(stream, "IDAT", idat.ToArray());
			WriteChunk(stream, "IEND", new byte[0]);
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			var typed = new MemoryStream();
			typed.Write(Encoding.ASCII.GetBytes(type), 0, 4);
			typed.Write(data, 0, data.Length);
			WriteInt(s, (uint)data.Length);
			typed.WriteTo(s);
			WriteInt(s, Crc32(typed.ToArray()));
		}

		static void WriteInt(Stream s, uint v)
		{
			s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
		}

		static uint Crc32(byte[] data)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in data)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			return ~crc;
		}

		static uint Adler32(byte[] data)
		{
			uint a = 1, b = 0;
			foreach (byte x in data) { a = (a + x) % 65521; b = (b + a) % 65521; }
			return (b << 16) | a;
		}
	}
}
