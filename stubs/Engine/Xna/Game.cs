// Stand-in for Microsoft.Xna.Framework.Game (MonoGame Android): components, content, and a frame loop driven by the host (Run initialises and returns; Tick runs one frame).
using System;

namespace Microsoft.Xna.Framework
{
	public class Game : IDisposable
	{
		/// <summary>The current game (set in the constructor), for the host.</summary>
		public static Game Instance { get; private set; }

		/// <summary>The activity the game runs in (set by AndroidGameActivity.OnCreate).</summary>
		public static AndroidGameActivity Activity { get; internal set; }

		/// <summary>Held for the whole of each frame; the engine's node tree takes it when changed, so work finishing
		/// on other threads (web replies, the keyboard, background workers: MonoGame's game thread has no
		/// synchronization context) waits for the frame to end.</summary>
		internal static readonly object FrameLock = new object();

		TimeSpan total;
		bool initialized;

		public Game()
		{
			Instance = this;
			Components = new GameComponentCollection();
			Services = new GameServiceContainer();
			Content = new Content.ContentManager(Services);
			TargetElapsedTime = TimeSpan.FromTicks(333333);
			IsFixedTimeStep = true;
			Services.AddService(typeof(Android.Views.View), new Android.Views.View(Activity));
		}

		public GameComponentCollection Components { get; private set; }
		public GameServiceContainer Services { get; private set; }
		public Content.ContentManager Content { get; set; }
		public TimeSpan TargetElapsedTime { get; set; }
		public bool IsFixedTimeStep { get; set; }
		public TimeSpan InactiveSleepTime { get; set; }
		public bool IsActive { get; private set; }
		public Graphics.GraphicsDevice GraphicsDevice { get; internal set; }

		/// <summary>True once Exit was called; the host stops driving frames.</summary>
		public bool IsExited { get; private set; }

		public event EventHandler<EventArgs> Activated;
		public event EventHandler<EventArgs> Deactivated;
		public event EventHandler<EventArgs> Exiting;

		/// <summary>As on Android: initialises the game (Initialize, components, LoadContent) and returns; the host then calls Tick once a frame.</summary>
		public void Run()
		{
			if (GraphicsDevice == null) GraphicsDevice = new Graphics.GraphicsDevice();
			if (!initialized) { initialized = true; Initialize(); }
			SetActive(true);
		}

		/// <summary>One frame at TargetElapsedTime: Update, then Draw.</summary>
		public void Tick()
		{
			if (IsExited) return;
			lock (FrameLock)
			{
				total += TargetElapsedTime;
				var time = new GameTime(total, TargetElapsedTime);
				Input.GamePad.BeginFrame();
				Input.Touch.TouchPanel.BeginFrame();
				Update(time);
				Draw(time);
			}
		}

		/// <summary>Host: the app goes to the background (false) or comes back (true).</summary>
		public void SetActive(bool active)
		{
			if (IsActive == active) return;
			IsActive = active;
			if (active) OnActivated(this, EventArgs.Empty); else OnDeactivated(this, EventArgs.Empty);
		}

		public void Exit()
		{
			if (IsExited) return;
			IsExited = true;
			OnExiting(this, EventArgs.Empty);
		}

		protected virtual void Initialize()
		{
			foreach (var c in Components.ToArray()) c.Initialize();
			LoadContent();
		}

		protected virtual void LoadContent() { }
		protected virtual void UnloadContent() { }

		protected virtual void Update(GameTime gameTime)
		{
			foreach (var c in Components.ToArray())
				if (c is IUpdateable u && u.Enabled) u.Update(gameTime);
		}

		protected virtual void Draw(GameTime gameTime)
		{
			foreach (var c in Components.ToArray())
				if (c is IDrawable d && d.Visible) d.Draw(gameTime);
		}

		protected virtual void OnActivated(object sender, EventArgs args) { Activated?.Invoke(sender, args); }
		protected virtual void OnDeactivated(object sender, EventArgs args) { Deactivated?.Invoke(sender, args); }
		protected virtual void OnExiting(object sender, EventArgs args) { Exiting?.Invoke(sender, args); }

		public void Dispose() { }
	}
}
