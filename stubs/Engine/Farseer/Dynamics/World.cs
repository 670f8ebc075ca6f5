// Stand-in for FarseerPhysics.Dynamics.World (Farseer Physics 3.5): holds bodies and joints and steps them: gravity, damping,
// contacts found each step (OnCollision when fixtures start touching), joints and contacts solved with sequential impulses.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;

namespace FarseerPhysics.Dynamics
{
    public class World
    {
        const float BoxMargin = 0.1f;

        readonly Vector2 gravity;
        readonly List<Body> bodies = new List<Body>();
        readonly List<Joint> joints = new List<Joint>();
        readonly List<Contact> contacts = new List<Contact>();
        readonly Dictionary<(Fixture, Fixture, int), Contact> contactMap = new Dictionary<(Fixture, Fixture, int), Contact>();
        readonly List<ManifoldPoint> scratch = new List<ManifoldPoint>();
        readonly List<Body> pendingAdd = new List<Body>();
        readonly List<Body> pendingRemove = new List<Body>();
        bool locked;
        int stamp;

        public World(Vector2 gravity)
        {
            this.gravity = gravity;
        }

        /// <summary>Moves every body by -newOrigin.</summary>
        public void ShiftOrigin(Vector2 newOrigin)
        {
            foreach (var b in bodies)
            {
                b.Position -= newOrigin;
            }
        }

        internal void AddBody(Body body)
        {
            if (locked) pendingAdd.Add(body);
            else bodies.Add(body);
        }

        /// <summary>Removes the body with its joints and contacts; from inside a step (an OnCollision handler) at the step's end.</summary>
        public void RemoveBody(Body body)
        {
            if (locked)
            {
                pendingRemove.Add(body);
                return;
            }
            bodies.Remove(body);
            joints.RemoveAll(j => j.BodyA == body || j.BodyB == body);
            contacts.RemoveAll(c => c.FixtureA.Body == body || c.FixtureB.Body == body);
            RebuildContactMap();
            body.ContactList = null;
        }

        public void AddJoint(Joint joint) { joints.Add(joint); }

        public void RemoveJoint(Joint joint) { joints.Remove(joint); }

        public void Clear()
        {
            foreach (var b in bodies) b.ContactList = null;
            bodies.Clear();
            joints.Clear();
            contacts.Clear();
            RebuildContactMap();
        }

        /// <summary>Advances the world by dt seconds, in sub-steps of at most 1/60 s.</summary>
        public void Step(float dt)
        {
            // Farseer's World.Step advances by dt in a single step, while this stub splits dt into
            // sub-steps. For example, dt = 0.05 gives ceil(2.999) = 3 sub-steps of 1/60 s, and a
            // dt of zero or less moves nothing.
            int n = dt > 0f ? Math.Max(1, (int)Math.Ceiling(dt * 60f - 0.001f)) : 0;
            locked = true;
            for (int i = 0; i < n; i++)
            {
                Collide();
                Solve(dt / n, dt);
            }
            locked = false;
            foreach (var b in bodies) b.Torque = 0f;
            foreach (var b in pendingRemove) RemoveBody(b);
            bodies.AddRange(pendingAdd);
            pendingRemove.Clear();
            pendingAdd.Clear();
        }

        void Collide()
        {
            stamp++;
            foreach (var b in bodies)
            {
                foreach (var f in b.FixtureList) f.Synchronize(f.Shape is ChainShape ? ChainShape.EdgeDepth : BoxMargin);
            }
            for (int i = 0; i < bodies.Count; i++)
            {
                for (int j = i + 1; j < bodies.Count; j++)
                {
                    Body a = bodies[i], b = bodies[j];
                    // Bodies linked by a joint are still paired here. Farseer skips such pairs
                    // unless the joint's CollideConnected is set.
                    if (a.BodyType != BodyType.Dynamic && b.BodyType != BodyType.Dynamic) continue;
                    foreach (var fa in a.FixtureList)
                    {
                        foreach (var fb in b.FixtureList)
                        {
                            if ((fa.CollisionCategories & fb.CollidesWith) != 0 && (fb.CollisionCategories & fa.CollidesWith) != 0)
                            {
                                FindPair(fb.Shape is ChainShape ? fb : fa, fb.Shape is ChainShape ? fa : fb);
                            }
                        }
                    }
                }
            }
            contacts.RemoveAll(c => c.Stamp != stamp);
            RebuildContactMap();
            foreach (var c in contacts)
            {
                if (c.Update(scratch))
                {
                    // The handlers' return values are ignored. In Farseer, a handler that returns
                    // false disables the contact for that step.
                    c.FixtureA.Body.RaiseOnCollision(c.FixtureA, c.FixtureB, c);
                    c.FixtureB.Body.RaiseOnCollision(c.FixtureB, c.FixtureA, c);
                }
            }
        }

        /// <summary>Keeps a contact for each pair (each chain edge) whose boxes overlap.</summary>
        void FindPair(Fixture a, Fixture b)
        {
            if (!Overlap(a.Lo, a.Hi, b.Lo, b.Hi)) return;
            if (!(a.Shape is ChainShape))
            {
                Touch(a, b, 0);
                return;
            }
            var m = new Vector2(ChainShape.EdgeDepth);
            for (int k = 0; k + 1 < a.WV.Length; k++)
            {
                var lo = Vector2.Min(a.WV[k], a.WV[k + 1]) - m;
                var hi = Vector2.Max(a.WV[k], a.WV[k + 1]) + m;
                if (Overlap(lo, hi, b.Lo, b.Hi)) Touch(a, b, k);
            }
        }

        static bool Overlap(Vector2 lo1, Vector2 hi1, Vector2 lo2, Vector2 hi2)
        {
            return lo1.X <= hi2.X && lo2.X <= hi1.X && lo1.Y <= hi2.Y && lo2.Y <= hi1.Y;
        }

        void Touch(Fixture a, Fixture b, int child)
        {
            Contact c;
            if (!contactMap.TryGetValue((a, b, child), out c))
            {
                c = new Contact(a, b, child);
                contactMap.Add((a, b, child), c);
                contacts.Add(c);
            }
            c.Stamp = stamp;
        }

        /// <summary>Re-keys the live contacts and relinks every body's contact list, newest contact first.</summary>
        void RebuildContactMap()
        {
            contactMap.Clear();
            foreach (var b in bodies) b.ContactList = null;
            foreach (var c in contacts)
            {
                contactMap[(c.FixtureA, c.FixtureB, c.ChildIndex)] = c;
                Link(c.EdgeA, c.FixtureA.Body);
                Link(c.EdgeB, c.FixtureB.Body);
            }
        }

        static void Link(ContactEdge edge, Body body)
        {
            edge.Next = body.ContactList;
            body.ContactList = edge;
        }

        void Solve(float h, float dt)
        {
            // As in Farseer, a body moves at most 2 m and turns at most a quarter turn per Step(dt).
            float maxSpeed = 2f / dt, maxSpin = MathHelper.PiOver2 / dt;
            foreach (var b in bodies)
            {
                if (b.BodyType != BodyType.Dynamic) continue;
                b.V = (b.V + gravity * h) * (1f / (1f + h * b.LinearDamping));
                b.W = (b.W + h * b.InvI * b.Torque) * (1f / (1f + h * b.AngularDamping));
            }
            var solid = contacts.FindAll(c => c.IsSolid);
            foreach (var j in joints) j.InitVelocity(h);
            foreach (var c in solid) c.InitVelocity();
            for (int i = 0; i < Settings.VelocityIterations; i++)
            {
                foreach (var j in joints) j.SolveVelocity();
                foreach (var c in solid) c.SolveVelocity();
            }
            foreach (var b in bodies)
            {
                if (b.BodyType != BodyType.Dynamic) continue;
                float speed = b.V.Length();
                if (speed > maxSpeed) b.V *= maxSpeed / speed;
                b.W = MathHelper.Clamp(b.W, -maxSpin, maxSpin);
                // Positions are only integrated and then corrected, with no time-of-impact pass.
                // By default Farseer sweeps fast bodies against static ones so they do not pass
                // through them.
                b.SetCenter(b.Center + b.V * h, b.Rotation + b.W * h);
            }
            for (int i = 0; i < Settings.PositionIterations; i++)
            {
                foreach (var j in joints) j.SolvePosition();
                foreach (var c in solid) c.SolvePosition();
            }
        }
    }
}
