// Stand-in for FarseerPhysics.Dynamics.Contacts (Farseer Physics 3.5): contacts between two fixtures, their edges on each body,
// and the sequential-impulse contact solver (normal push-out, restitution, friction).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Common;

namespace FarseerPhysics.Dynamics.Contacts
{
    /// <summary>One link of a body's contact list.</summary>
    public class ContactEdge
    {
        public Contact Contact;
        public Body Other;
        public ContactEdge Next;
    }

    /// <summary>A point of overlap; points are local to each body's centre of mass, the normal points from A to B.</summary>
    internal class ContactPoint
    {
        public Vector2 LA, LB, N, RA, RB;
        public int Id;
        public float NormalImpulse, TangentImpulse, NormalMass, TangentMass, Bias;
    }

    /// <summary>
    /// Exists while the two fixtures' boxes overlap (for a chain, per edge), so it is also listed when the fixtures are only near;
    /// IsTouching is true while they overlap.
    /// </summary>
    public class Contact
    {
        internal Fixture FixtureA, FixtureB;
        internal int ChildIndex;
        internal int Stamp;
        internal ContactEdge EdgeA, EdgeB;
        internal List<ContactPoint> Points = new List<ContactPoint>();
        float friction, restitution;

        internal Contact(Fixture a, Fixture b, int childIndex)
        {
            FixtureA = a;
            FixtureB = b;
            ChildIndex = childIndex;
            EdgeA = new ContactEdge { Contact = this, Other = b.Body };
            EdgeB = new ContactEdge { Contact = this, Other = a.Body };
        }

        public bool IsTouching { get; private set; }

        internal bool IsSolid { get { return IsTouching && !FixtureA.IsSensor && !FixtureB.IsSensor; } }

        /// <summary>Finds the overlap again; returns true when the fixtures have just started touching.</summary>
        internal bool Update(List<FarseerPhysics.Collision.ManifoldPoint> scratch)
        {
            scratch.Clear();
            FarseerPhysics.Collision.Collider.Collide(FixtureA, FixtureB, ChildIndex, scratch);
            var old = Points;
            Points = new List<ContactPoint>(scratch.Count);
            Body a = FixtureA.Body, b = FixtureB.Body;
            foreach (var m in scratch)
            {
                var p = new ContactPoint
                {
                    LA = PhysicsMath.Rotate(-a.Rotation, m.PA - a.Center),
                    LB = PhysicsMath.Rotate(-b.Rotation, m.PB - b.Center),
                    N = m.N,
                    Id = m.Id,
                };
                foreach (var o in old)
                {
                    if (o.Id == p.Id)
                    {
                        p.NormalImpulse = o.NormalImpulse;
                        p.TangentImpulse = o.TangentImpulse;
                    }
                }
                Points.Add(p);
            }
            friction = (float)Math.Sqrt(FixtureA.Friction * FixtureB.Friction);
            restitution = Math.Max(FixtureA.Restitution, FixtureB.Restitution);
            bool was = IsTouching;
            // When the points vanish, IsTouching simply turns false and no event is raised.
            // Farseer raises OnSeparation when two fixtures stop touching.
            IsTouching = Points.Count > 0;
            return IsTouching && !was;
        }

        internal void InitVelocity()
        {
            Body a = FixtureA.Body, b = FixtureB.Body;
            foreach (var p in Points)
            {
                var pa = a.Center + PhysicsMath.Rotate(a.Rotation, p.LA);
                var pb = b.Center + PhysicsMath.Rotate(b.Rotation, p.LB);
                var mid = (pa + pb) * 0.5f;
                p.RA = mid - a.Center;
                p.RB = mid - b.Center;
                var t = new Vector2(p.N.Y, -p.N.X);
                p.NormalMass = 1f / Mass(a, b, p.RA, p.RB, p.N);
                p.TangentMass = 1f / Mass(a, b, p.RA, p.RB, t);
                float vn = Vector2.Dot(p.N, RelativeVelocity(a, b, p));
                p.Bias = vn < -1f ? -restitution * vn : 0f;
                Apply(a, b, p, p.N * p.NormalImpulse + t * p.TangentImpulse);
            }
        }

        internal void SolveVelocity()
        {
            Body a = FixtureA.Body, b = FixtureB.Body;
            foreach (var p in Points)
            {
                var t = new Vector2(p.N.Y, -p.N.X);
                float lambda = -p.TangentMass * Vector2.Dot(t, RelativeVelocity(a, b, p));
                float max = friction * p.NormalImpulse;
                float total = MathHelper.Clamp(p.TangentImpulse + lambda, -max, max);
                Apply(a, b, p, t * (total - p.TangentImpulse));
                p.TangentImpulse = total;

                lambda = -p.NormalMass * (Vector2.Dot(p.N, RelativeVelocity(a, b, p)) - p.Bias);
                total = Math.Max(p.NormalImpulse + lambda, 0f);
                Apply(a, b, p, p.N * (total - p.NormalImpulse));
                p.NormalImpulse = total;
            }
        }

        /// <summary>Pushes overlapping bodies apart (a fifth of the overlap beyond a small slop per pass).</summary>
        internal void SolvePosition()
        {
            Body a = FixtureA.Body, b = FixtureB.Body;
            foreach (var p in Points)
            {
                var pa = a.Center + PhysicsMath.Rotate(a.Rotation, p.LA);
                var pb = b.Center + PhysicsMath.Rotate(b.Rotation, p.LB);
                float c = MathHelper.Clamp(0.2f * (Vector2.Dot(pb - pa, p.N) + 0.005f), -0.2f, 0f);
                Vector2 ra = pb - a.Center, rb = pb - b.Center;
                float k = Mass(a, b, ra, rb, p.N);
                var impulse = p.N * (k > 0f ? -c / k : 0f);
                a.SetCenter(a.Center - impulse * a.InvMass, a.Rotation - a.InvI * PhysicsMath.Cross(ra, impulse));
                b.SetCenter(b.Center + impulse * b.InvMass, b.Rotation + b.InvI * PhysicsMath.Cross(rb, impulse));
            }
        }

        static float Mass(Body a, Body b, Vector2 ra, Vector2 rb, Vector2 dir)
        {
            float rna = PhysicsMath.Cross(ra, dir), rnb = PhysicsMath.Cross(rb, dir);
            return a.InvMass + b.InvMass + a.InvI * rna * rna + b.InvI * rnb * rnb;
        }

        static Vector2 RelativeVelocity(Body a, Body b, ContactPoint p)
        {
            return b.V + PhysicsMath.Cross(b.W, p.RB) - a.V - PhysicsMath.Cross(a.W, p.RA);
        }

        static void Apply(Body a, Body b, ContactPoint p, Vector2 impulse)
        {
            a.V -= impulse * a.InvMass;
            a.W -= a.InvI * PhysicsMath.Cross(p.RA, impulse);
            b.V += impulse * b.InvMass;
            b.W += b.InvI * PhysicsMath.Cross(p.RB, impulse);
        }
    }
}
