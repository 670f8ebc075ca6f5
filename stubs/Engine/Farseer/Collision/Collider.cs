// Stand-in for Farseer Physics 3.5's narrow phase: where a fixture pair overlaps (circles, convex polygons, chain edges).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;

namespace FarseerPhysics.Collision
{
    /// <summary>PA lies on A, PB on B, N points from A to B; Id keeps a point's impulse from one step to the next.</summary>
    internal struct ManifoldPoint
    {
        public Vector2 PA, PB, N;
        public int Id;

        public ManifoldPoint(Vector2 pa, Vector2 pb, Vector2 n, int id) { PA = pa; PB = pb; N = n; Id = id; }
    }

    internal static class Collider
    {
        static int Rank(Shape s) { return s is ChainShape ? 0 : (s is PolygonShape ? 1 : 2); }

        /// <summary>Adds the points where A and B overlap; childIndex picks the edge when A is a chain.</summary>
        public static void Collide(Fixture a, Fixture b, int childIndex, List<ManifoldPoint> m)
        {
            if (Rank(a.Shape) > Rank(b.Shape))
            {
                int start = m.Count;
                Collide(b, a, childIndex, m);
                for (int i = start; i < m.Count; i++)
                {
                    m[i] = new ManifoldPoint(m[i].PB, m[i].PA, -m[i].N, m[i].Id);
                }
                return;
            }
            var circle = b.Shape as CircleShape;
            if (a.Shape is ChainShape)
            {
                Vector2 v1 = a.WV[childIndex], v2 = a.WV[childIndex + 1];
                if (circle != null) EdgeCircle(v1, v2, b.Body.Position, circle.Radius, m);
                else if (b.Shape is PolygonShape) EdgePolygon(v1, v2, b, m);
            }
            else if (a.Shape is PolygonShape)
            {
                if (circle != null) PolygonCircle(a, b.Body.Position, circle.Radius, m);
                else PolygonPolygon(a, b, m);
            }
            else
            {
                CircleCircle(a.Body.Position, ((CircleShape)a.Shape).Radius, b.Body.Position, circle.Radius, m);
            }
        }

        static void CircleCircle(Vector2 ca, float ra, Vector2 cb, float rb, List<ManifoldPoint> m)
        {
            var d = cb - ca;
            float dist = d.Length();
            if (dist >= ra + rb) return;
            var n = dist > 1e-6f ? d / dist : Vector2.UnitY;
            m.Add(new ManifoldPoint(ca + n * ra, cb - n * rb, n, 0));
        }

        /// <summary>The polygon face the point is least deep behind (or furthest in front of).</summary>
        static float MaxSeparation(Fixture poly, Vector2 p, out int face)
        {
            face = 0;
            float best = float.MinValue;
            for (int i = 0; i < poly.WV.Length; i++)
            {
                float s = Vector2.Dot(poly.WN[i], p - poly.WV[i]);
                if (s > best)
                {
                    best = s;
                    face = i;
                }
            }
            return best;
        }

        static void PolygonCircle(Fixture a, Vector2 c, float r, List<ManifoldPoint> m)
        {
            int f;
            float s = MaxSeparation(a, c, out f);
            if (s >= r) return;
            var n = a.WN[f];
            var q = c - n * s;
            if (s > 0f)
            {
                Vector2 v1 = a.WV[f], v2 = a.WV[(f + 1) % a.WV.Length];
                if (Vector2.Dot(c - v1, v2 - v1) <= 0f) q = v1;
                else if (Vector2.Dot(c - v2, v1 - v2) <= 0f) q = v2;
                var d = c - q;
                float dist = d.Length();
                if (dist >= r) return;
                if (dist > 1e-6f) n = d / dist;
            }
            m.Add(new ManifoldPoint(q, c - n * r, n, 0));
        }

        static void PolygonPolygon(Fixture a, Fixture b, List<ManifoldPoint> m)
        {
            int f;
            for (int i = 0; i < b.WV.Length; i++)
            {
                float s = MaxSeparation(a, b.WV[i], out f);
                if (s < 0f) m.Add(new ManifoldPoint(b.WV[i] - a.WN[f] * s, b.WV[i], a.WN[f], i));
            }
            for (int i = 0; i < a.WV.Length; i++)
            {
                float s = MaxSeparation(b, a.WV[i], out f);
                if (s < 0f) m.Add(new ManifoldPoint(a.WV[i], a.WV[i] - b.WN[f] * s, -b.WN[f], 100 + i));
            }
        }

        static Vector2 EdgeNormal(Vector2 v1, Vector2 v2, out Vector2 dir, out float len)
        {
            dir = v2 - v1;
            len = dir.Length();
            dir /= len;
            return new Vector2(-dir.Y, dir.X);
        }

        /// <summary>Under the edge means inside the ground, as long as the point is within the edge's x range.</summary>
        static bool IsUnder(Vector2 v1, Vector2 v2, float depth, Vector2 p)
        {
            return depth < 0f && depth > -ChainShape.EdgeDepth && p.X >= Math.Min(v1.X, v2.X) && p.X <= Math.Max(v1.X, v2.X);
        }

        static void EdgeCircle(Vector2 v1, Vector2 v2, Vector2 c, float r, List<ManifoldPoint> m)
        {
            Vector2 dir;
            float len;
            var n = EdgeNormal(v1, v2, out dir, out len);
            float d = Vector2.Dot(c - v1, n);
            if (d >= 0f)
            {
                // Above the line: the nearest point of the edge; the corner at v1 belongs to the previous edge.
                float t = Vector2.Dot(c - v1, dir);
                if (t < 0f) return;
                var q = v1 + dir * Math.Min(t, len);
                var diff = c - q;
                float dist = diff.Length();
                if (dist >= r) return;
                if (dist > 1e-6f) n = diff / dist;
                m.Add(new ManifoldPoint(q, c - n * r, n, 0));
            }
            else if (IsUnder(v1, v2, d, c))
            {
                m.Add(new ManifoldPoint(c - n * d, c - n * r, n, 0));
            }
        }

        /// <summary>Polygon corners under the edge, and the edge's start point inside the polygon.</summary>
        static void EdgePolygon(Vector2 v1, Vector2 v2, Fixture b, List<ManifoldPoint> m)
        {
            Vector2 dir;
            float len;
            var n = EdgeNormal(v1, v2, out dir, out len);
            for (int i = 0; i < b.WV.Length; i++)
            {
                var p = b.WV[i];
                float d = Vector2.Dot(p - v1, n);
                if (IsUnder(v1, v2, d, p)) m.Add(new ManifoldPoint(p - n * d, p, n, i));
            }
            int f;
            float s = MaxSeparation(b, v1, out f);
            if (s < 0f) m.Add(new ManifoldPoint(v1, v1 - b.WN[f] * s, -b.WN[f], 100));
        }
    }
}
