// Stand-in for Cocos2D's CCApplication: the game component that starts the director once (ApplicationDidFinishLaunching), feeds it the XNA touch panel, gestures and game pad each Update, runs its scheduler and records the frame each Draw.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Cocos2D
{
	public enum CCGamePadButtonStatus { NotApplicable, Released, Pressed }

	public delegate void CCGamePadButtonDelegate(CCGamePadButtonStatus backButton, CCGamePadButtonStatus startButton, CCGamePadButtonStatus systemButton, CCGamePadButtonStatus aButton, CCGamePadButtonStatus bButton, CCGamePadButtonStatus xButton, CCGamePadButtonStatus yButton, CCGamePadButtonStatus leftShoulder, CCGamePadButtonStatus rightShoulder, PlayerIndex player);

	public class CCGesture
	{
		public CCGesture(GestureSample sample)
		{
			GestureType = sample.GestureType;
			Position = new CCPoint(sample.Position.X, sample.Position.Y);
			Delta = new CCPoint(sample.Delta.X, sample.Delta.Y);
		}

		public GestureType GestureType { get; private set; }
		public CCPoint Position { get; private set; }
		public CCPoint Delta { get; private set; }
	}

	public abstract class CCApplication : DrawableGameComponent
	{
		public delegate void OnGestureDelegate(CCGesture g);

		protected static CCApplication s_pSharedApplication;
		readonly Dictionary<int, CCTouch> touches = new Dictionary<int, CCTouch>();
		bool launched;

		public GameTime GameTime;

		public event CCGamePadButtonDelegate GamePadButtonUpdate;
		public event OnGestureDelegate OnGesture;

		protected CCApplication(Game game, IGraphicsDeviceService graphics) : base(game)
		{
			s_pSharedApplication = this;
			game.Activated += (s, e) => ApplicationWillEnterForeground();
			game.Deactivated += (s, e) => ApplicationDidEnterBackground();
		}

		public static CCApplication SharedApplication { get { return s_pSharedApplication; } }

		public virtual bool ApplicationDidFinishLaunching() { return true; }
		public virtual void ApplicationDidEnterBackground() { }
		public virtual void ApplicationWillEnterForeground() { }

		protected override void LoadContent()
		{
			base.LoadContent();
			if (launched) return;
			launched = true;
			ApplicationDidFinishLaunching();
		}

		public override void Update(GameTime gameTime)
		{
			GameTime = gameTime;
			var director = CCDirector.SharedDirector;
			ProcessTouches(director);
			if (TouchPanel.EnabledGestures != GestureType.None)
				while (TouchPanel.IsGestureAvailable)
				{
					var g = new CCGesture(TouchPanel.ReadGesture());
					if (OnGesture != null) OnGesture(g);
				}
			if (director.GamePadEnabled && GamePadButtonUpdate != null)
			{
				// Only player one's Back button is read and the other eight statuses are always
				// NotApplicable, unlike cocos2d-xna's CCApplication, which reports each button it
				// reads from the pad.
				var back = GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed ? CCGamePadButtonStatus.Pressed : CCGamePadButtonStatus.Released;
				var na = CCGamePadButtonStatus.NotApplicable;
				GamePadButtonUpdate(back, na, na, na, na, na, na, na, na, PlayerIndex.One);
			}
			director.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
		}

		public override void Draw(GameTime gameTime)
		{
			CCDirector.SharedDirector.DrawScene();
		}

		void ProcessTouches(CCDirector director)
		{
			var vp = GraphicsDevice.Viewport;
			float sx = director.WinSize.Width / vp.Width, sy = director.WinSize.Height / vp.Height;
			foreach (var t in TouchPanel.GetState())
			{
				float x = t.Position.X * sx, y = t.Position.Y * sy;
				CCTouch touch;
				switch (t.State)
				{
					case TouchLocationState.Pressed:
						touch = new CCTouch(t.Id, x, y);
						touches[t.Id] = touch;
						director.TouchDispatcher.TouchesBegan(touch);
						break;
					case TouchLocationState.Moved:
						if (!touches.TryGetValue(t.Id, out touch)) break;
						touch.SetTouchInfo(x, y);
						director.TouchDispatcher.TouchesMoved(touch);
						break;
					case TouchLocationState.Released:
						if (!touches.TryGetValue(t.Id, out touch)) break;
						touches.Remove(t.Id);
						touch.SetTouchInfo(x, y);
						director.TouchDispatcher.TouchesEnded(touch);
						break;
				}
			}
		}
	}
}
