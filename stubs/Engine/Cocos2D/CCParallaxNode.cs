// Stand-in for Cocos2D's CCParallaxNode: each child moves by its ratio of the node's position, plus its offset.
using System.Collections.Generic;

namespace Cocos2D
{
	public class CCParallaxNode : CCNode
	{
		readonly Dictionary<CCNode, KeyValuePair<CCPoint, CCPoint>> ratios = new Dictionary<CCNode, KeyValuePair<CCPoint, CCPoint>>();

		public void AddChild(CCNode child, int z, CCPoint ratio, CCPoint offset)
		{
			ratios[child] = new KeyValuePair<CCPoint, CCPoint>(ratio, offset);
			AddChild(child, z);
			Place(child);
		}

		public override CCPoint Position
		{
			get { return base.Position; }
			set
			{
				base.Position = value;
				// Children are re-placed as soon as the position is set, whereas Cocos2D re-places
				// them while visiting.
				foreach (var c in ratios.Keys) Place(c);
			}
		}

		public override void RemoveChild(CCNode child, bool cleanup)
		{
			ratios.Remove(child);
			base.RemoveChild(child, cleanup);
		}

		public override void RemoveAllChildrenWithCleanup(bool cleanup)
		{
			ratios.Clear();
			base.RemoveAllChildrenWithCleanup(cleanup);
		}

		void Place(CCNode child)
		{
			var r = ratios[child];
			var pos = Position;
			child.Position = new CCPoint(-pos.X + pos.X * r.Key.X + r.Value.X, -pos.Y + pos.Y * r.Key.Y + r.Value.Y);
		}
	}
}
