// Stand-in for XNA's GraphicsDevice and Viewport: an 800x480 screen that draws nothing.
namespace Microsoft.Xna.Framework.Graphics
{
	public class GraphicsDevice
	{
		public GraphicsDevice() { Viewport = new Viewport(0, 0, 800, 480); }
		public Viewport Viewport { get; set; }
		public void Clear(Color color) { }
	}

	public struct Viewport
	{
		public Viewport(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
		public int X { get; set; }
		public int Y { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
	}
}
