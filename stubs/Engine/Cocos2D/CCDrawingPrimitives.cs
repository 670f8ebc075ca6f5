// Stand-in for Cocos2D's CCDrawingPrimitives with the textured-polygon calls the game's terrain uses: each Begin..End batch is drawn as one "sprite <texture>" line around its vertices.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Cocos2D
{
	public static class CCDrawingPrimitives
	{
		static Texture2D texture;
		static float minX, minY, maxX, maxY;
		static bool any;

		public static void Begin() { Begin(null); }

		public static void Begin(Texture2D tex)
		{
			texture = tex;
			any = false;
		}

		public static void DrawTexturedPoly(CCPoint[] vertices, CCPoint[] texCoords, int count)
		{
			var node = CCDrawManager.CurrentNode;
			var t = node != null ? node.NodeToWorldTransform() : CCAffineTransform.Identity;
			for (int i = 0; i < count && i < vertices.Length; i++)
			{
				var p = t.Apply(vertices[i]);
				if (!any) { minX = maxX = p.X; minY = maxY = p.Y; any = true; }
				minX = Math.Min(minX, p.X); maxX = Math.Max(maxX, p.X);
				minY = Math.Min(minY, p.Y); maxY = Math.Max(maxY, p.Y);
			}
		}

		public static void End()
		{
			if (any && texture != null) CCDrawManager.Record("sprite " + texture.Name, new CCRect(minX, minY, maxX - minX, maxY - minY));
			texture = null;
			any = false;
		}
	}
}
