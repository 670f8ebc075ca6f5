// Stand-in for XNA's GraphicsDeviceManager: creates the game's 800x480 graphics device.
namespace Microsoft.Xna.Framework
{
	public interface IGraphicsDeviceService { Graphics.GraphicsDevice GraphicsDevice { get; } }

	public class GraphicsDeviceManager : IGraphicsDeviceService
	{
		readonly Game game;

		public GraphicsDeviceManager(Game game)
		{
			this.game = game;
			game.Services.AddService(typeof(IGraphicsDeviceService), this);
		}

		public Graphics.GraphicsDevice GraphicsDevice
		{
			get
			{
				if (game.GraphicsDevice == null) game.GraphicsDevice = new Graphics.GraphicsDevice();
				return game.GraphicsDevice;
			}
		}

		/// <summary>
		/// These settings are only stored here, while MonoGame applies them to the device.
		/// </summary>
		public bool IsFullScreen { get; set; }
		public bool PreferMultiSampling { get; set; }
		public DisplayOrientation SupportedOrientations { get; set; }
	}
}
