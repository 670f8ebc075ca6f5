// Stand-in for XNA's SpriteBatch: created by the game, draws nothing.
namespace Microsoft.Xna.Framework.Graphics
{
	public class SpriteBatch
	{
		public SpriteBatch(GraphicsDevice graphicsDevice) { GraphicsDevice = graphicsDevice; }
		public GraphicsDevice GraphicsDevice { get; private set; }
	}
}
