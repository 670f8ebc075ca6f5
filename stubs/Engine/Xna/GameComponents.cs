// Stand-in for XNA's game components (IGameComponent, GameComponent, DrawableGameComponent, GameComponentCollection, GameServiceContainer).
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework
{
	public interface IGameComponent { void Initialize(); }
	public interface IUpdateable { bool Enabled { get; } void Update(GameTime gameTime); }
	public interface IDrawable { bool Visible { get; } void Draw(GameTime gameTime); }

	public class GameComponentCollection : List<IGameComponent> { }

	public class GameServiceContainer : IServiceProvider
	{
		readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
		/// <summary>
		/// Adding a type that is already registered replaces the earlier provider in this stub,
		/// whereas XNA and MonoGame throw ArgumentException.
		/// </summary>
		public void AddService(Type type, object provider) { services[type] = provider; }
		public object GetService(Type type) { object o; return services.TryGetValue(type, out o) ? o : null; }
	}

	public class GameComponent : IGameComponent, IUpdateable, IDisposable
	{
		public GameComponent(Game game) { Game = game; Enabled = true; }
		public Game Game { get; private set; }
		public bool Enabled { get; set; }
		public virtual void Initialize() { }
		public virtual void Update(GameTime gameTime) { }
		public void Dispose() { }
	}

	public class DrawableGameComponent : GameComponent, IDrawable
	{
		public DrawableGameComponent(Game game) : base(game) { Visible = true; }
		public bool Visible { get; set; }
		public Graphics.GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }

		/// <summary>As in XNA: a drawable component loads its content when it is initialised.</summary>
		public override void Initialize() { LoadContent(); }
		protected virtual void LoadContent() { }
		protected virtual void UnloadContent() { }
		public virtual void Draw(GameTime gameTime) { }
	}
}
