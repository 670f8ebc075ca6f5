// Stand-in for FarseerPhysics.Collision.Shapes (Farseer Physics 3.5): circle, convex polygon and chain shapes with their mass.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Common;

namespace FarseerPhysics.Collision.Shapes
{
    public abstract class Shape
    {
        internal float Density;

        internal Shape(float density) { Density = density; }

        /// <summary>Mass, centre and inertia about the body origin.</summary>
        internal abstract void ComputeMass(out float mass, out Vector2 center, out float inertia);
    }

    /// <summary>A circle centred on its body's origin.</summary>
    public class CircleShape : Shape
    {
        public float Radius { get; set; }

        internal CircleShape(float radius, float density) : base(density) { Radius = radius; }

        internal override void ComputeMass(out float mass, out Vector2 center, out float inertia)
        {
            mass = Density * (float)Math.PI * Radius * Radius;
            center = Vector2.Zero;
            inertia = mass * 0.5f * Radius * Radius;
        }
    }

    /// <summary>A convex polygon: the convex hull of the given points, counter-clockwise, with outward normals.</summary>
    public class PolygonShape : Shape
    {
        internal Vector2[] V;
        internal Vector2[] N;

        public PolygonShape(Vertices vertices, float density) : base(density)
        {
            V = ConvexHull(vertices);
            N = new Vector2[V.Length];
            for (int i = 0; i < V.Length; i++)
            {
                var e = V[(i + 1) % V.Length] - V[i];
                N[i] = Vector2.Normalize(new Vector2(e.Y, -e.X));
            }
        }

        static Vector2[] ConvexHull(List<Vector2> points)
        {
            var p = new List<Vector2>(points);
            p.Sort((a, b) => a.X != b.X ? a.X.CompareTo(b.X) : a.Y.CompareTo(b.Y));
            var h = new Vector2[p.Count * 2];
            int k = 0;
            for (int pass = 0; pass < 2; pass++)
            {
                int start = k;
                for (int i = 0; i < p.Count; i++)
                {
                    var q = pass == 0 ? p[i] : p[p.Count - 1 - i];
                    while (k >= start + 2 && PhysicsMath.Cross(h[k - 1] - h[k - 2], q - h[k - 2]) <= 0f)
                    {
                        k--;
                    }
                    h[k++] = q;
                }
                k--;
            }
            Array.Resize(ref h, Math.Max(k, 1));
            return h;
        }

        internal override void ComputeMass(out float mass, out Vector2 center, out float inertia)
        {
            var s = V[0];
            float area = 0f, I = 0f;
            var c = Vector2.Zero;
            for (int i = 1; i + 1 < V.Length; i++)
            {
                var e1 = V[i] - s;
                var e2 = V[i + 1] - s;
                float d = PhysicsMath.Cross(e1, e2);
                area += 0.5f * d;
                c += (e1 + e2) * (0.5f * d / 3f);
                I += (0.25f / 3f * d) * (e1.X * e1.X + e2.X * e1.X + e2.X * e2.X + e1.Y * e1.Y + e2.Y * e1.Y + e2.Y * e2.Y);
            }
            mass = Density * area;
            var cr = area > 0f ? c / area : Vector2.Zero;
            center = cr + s;
            inertia = Density * I + mass * (Vector2.Dot(center, center) - Vector2.Dot(cr, cr));
        }
    }

    /// <summary>
    /// An open line of edges. As the game's ground, each edge is solid on its right-hand side (below a line
    /// drawn left to right) down to EdgeDepth, so a fast wheel cannot pass through it.
    /// </summary>
    internal sealed class ChainShape : Shape
    {
        internal const float EdgeDepth = 0.5f;
        internal Vector2[] V;

        internal ChainShape(Vertices vertices) : base(0f) { V = vertices.ToArray(); }

        internal override void ComputeMass(out float mass, out Vector2 center, out float inertia)
        {
            mass = 0f; center = Vector2.Zero; inertia = 0f;
        }
    }
}
