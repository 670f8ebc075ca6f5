// Stand-in for Cocos2D's CCContentManager: the shared XNA content manager over <app folder>/Content.
using Microsoft.Xna.Framework.Content;

namespace Cocos2D
{
	public class CCContentManager : ContentManager
	{
		static CCContentManager shared;

		CCContentManager() : base(null, "Content") { }

		public static CCContentManager SharedContentManager { get { return shared ?? (shared = new CCContentManager()); } }
	}
}
