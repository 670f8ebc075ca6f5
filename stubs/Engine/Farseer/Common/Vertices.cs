// Stand-in for FarseerPhysics.Common (Farseer Physics 3.5): Vertices, PolygonTools.CreateRectangle and the vector helpers the stand-in shares.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common
{
    public class Vertices : List<Vector2>
    {
        public Vertices() { }
    }

    public static class PolygonTools
    {
        /// <summary>Counter-clockwise box centred on the origin.</summary>
        public static Vertices CreateRectangle(float halfWidth, float halfHeight)
        {
            var v = new Vertices();
            v.Add(new Vector2(-halfWidth, -halfHeight));
            v.Add(new Vector2(halfWidth, -halfHeight));
            v.Add(new Vector2(halfWidth, halfHeight));
            v.Add(new Vector2(-halfWidth, halfHeight));
            return v;
        }
    }

    /// <summary>Small vector helpers the physics stand-in shares.</summary>
    internal static class PhysicsMath
    {
        public static float Cross(Vector2 a, Vector2 b) { return a.X * b.Y - a.Y * b.X; }
        public static Vector2 Cross(float s, Vector2 a) { return new Vector2(-s * a.Y, s * a.X); }

        public static Vector2 Rotate(float angle, Vector2 v)
        {
            float c = (float)System.Math.Cos(angle), s = (float)System.Math.Sin(angle);
            return new Vector2(c * v.X - s * v.Y, s * v.X + c * v.Y);
        }
    }
}
