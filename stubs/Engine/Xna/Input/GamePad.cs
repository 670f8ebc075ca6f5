// Stand-in for XNA's GamePad: on Android only the Back key, which the host presses for one frame (GamePad.PressBack).
namespace Microsoft.Xna.Framework.Input
{
	public enum ButtonState { Released, Pressed }

	public struct GamePadButtons
	{
		public GamePadButtons(ButtonState back) { Back = back; }
		public ButtonState Back { get; private set; }
	}

	public struct GamePadState
	{
		public GamePadState(GamePadButtons buttons) { Buttons = buttons; }
		public GamePadButtons Buttons { get; private set; }
		public bool IsConnected { get { return true; } }
	}

	public static class GamePad
	{
		static volatile bool backRequested;
		static bool backThisFrame;

		/// <summary>Host: the Back key is pressed during the next frame only.</summary>
		public static void PressBack() { backRequested = true; }

		internal static void BeginFrame()
		{
			backThisFrame = backRequested;
			backRequested = false;
		}

		public static GamePadState GetState(PlayerIndex playerIndex)
		{
			bool back = playerIndex == PlayerIndex.One && backThisFrame;
			return new GamePadState(new GamePadButtons(back ? ButtonState.Pressed : ButtonState.Released));
		}
	}
}
