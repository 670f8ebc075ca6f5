// Stand-in for the Farseer samples' debug view (DebugViewXNA) as the game's DebugViewFarseer calls it. It sits in
// FarseerPhysics.Dynamics because DebugViewFarseer imports only that Farseer namespace. The game never creates one.
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FarseerPhysics.Dynamics
{
    public class DebugViewXNA
    {
        public DebugViewXNA(World world) { }

        public void LoadContent(GraphicsDevice device, ContentManager content) { }

        /// <summary>Draws nothing: the renderer stand-in draws no pixels and records no debug shapes.</summary>
        public void RenderDebugData() { }

        public void DrawString(int x, int y, string text) { }
    }
}
