// Stand-in for Cocos2D's CCDrawManager: display set-up (design resolution) and the text renderer: each frame it records one line per visible sprite, label and control in drawing order (LastFrame).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cocos2D
{
	public enum CCResolutionPolicy { ExactFit, NoBorder, ShowAll, FixedHeight, FixedWidth }

	public static class CCDrawManager
	{
		static Game game;
		static List<string> frame = new List<string>();
		static IReadOnlyList<string> lastFrame = new string[0];

		public static GraphicsDevice GraphicsDevice { get { return game == null ? null : game.GraphicsDevice; } }

		/// <summary>The last complete frame: one line per visible sprite, label or control, in drawing order.</summary>
		public static IReadOnlyList<string> LastFrame { get { return lastFrame; } }

		public static void InitializeDisplay(Game game, GraphicsDeviceManager graphics, DisplayOrientation supportedOrientations)
		{
			CCDrawManager.game = game;
			graphics.SupportedOrientations = supportedOrientations;
		}

		/// <summary>FixedHeight: the height is the design height, the width follows the screen's aspect ratio.</summary>
		public static void SetDesignResolutionSize(float width, float height, CCResolutionPolicy policy)
		{
			var vp = GraphicsDevice != null ? GraphicsDevice.Viewport : new Viewport(0, 0, 800, 480);
			if (policy == CCResolutionPolicy.FixedHeight) width = height * vp.Width / vp.Height;
			else if (policy == CCResolutionPolicy.FixedWidth) height = width * vp.Height / vp.Width;
			CCDirector.SharedDirector.WinSize = new CCSize(width, height);
		}

		/// <summary>The node whose Draw is running (for the drawing primitives).</summary>
		internal static CCNode CurrentNode;

		static List<string> captured;

		internal static void BeginFrame() { frame = new List<string>(); }

		/// <summary>Render-texture drawing: lines go to a separate list until EndCapture.</summary>
		internal static void BeginCapture() { captured = frame; frame = new List<string>(); }

		internal static void EndCapture()
		{
			frame = captured ?? new List<string>();
			captured = null;
		}
		internal static void EndFrame() { lastFrame = frame.ToArray(); }

		/// <summary>Records a drawn item with its box on the screen: "kind name @ x,y wxh".</summary>
		internal static void Record(string what, CCRect box)
		{
			frame.Add(string.Format("{0} @ {1},{2} {3}x{4}", what, (int)Math.Round(box.MinX), (int)Math.Round(box.MinY), (int)Math.Round(box.Size.Width), (int)Math.Round(box.Size.Height)));
		}

		internal static string Quote(string text) { return "\"" + (text ?? "").Replace("\n", "\\n") + "\""; }
	}
}
