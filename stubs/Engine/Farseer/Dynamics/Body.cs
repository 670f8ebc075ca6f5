// Stand-in for FarseerPhysics.Dynamics.Body (Farseer Physics 3.5): a rigid body with fixtures, mass, velocities and contact list.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// Farseer's BodyType also has Kinematic; this stub offers only Static and Dynamic.
    /// </summary>
    public enum BodyType
    {
        Static,
        Dynamic,
    }

    /// <summary>
    /// Farseer's Category also has None and flags Cat1 to Cat31; this stub has only Cat1 to Cat5
    /// and All.
    /// </summary>
    [Flags]
    public enum Category
    {
        Cat1 = 1,
        Cat2 = 2,
        Cat3 = 4,
        Cat4 = 8,
        Cat5 = 16,
        All = int.MaxValue,
    }

    public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    public class Body
    {
        internal World World;
        BodyType bodyType;
        Vector2 origin;
        float angle;

        // Centre of mass in world and body space, mass data and the torque applied for the next step.
        internal Vector2 Center, LocalCenter;
        internal float InvMass, Inertia, InvI, Torque;
        internal Vector2 V;
        internal float W;

        public Body(World world, Vector2 position = default(Vector2), float rotation = 0f, BodyType bodyType = BodyType.Static)
        {
            World = world;
            FixtureList = new List<Fixture>();
            Awake = true;
            SleepingAllowed = true;
            origin = position;
            angle = rotation;
            BodyType = bodyType;
            world.AddBody(this);
        }

        public event OnCollisionEventHandler OnCollision;

        public List<Fixture> FixtureList { get; private set; }
        public ContactEdge ContactList { get; internal set; }
        public object UserData { get; set; }
        /// <summary>
        /// Awake and SleepingAllowed are only stored in this stub: no body is ever put to sleep or
        /// skipped while asleep. Farseer does both, and setting Awake to false there also zeroes
        /// the velocities.
        /// </summary>
        public bool Awake { get; set; }
        public bool SleepingAllowed { get; set; }
        public float LinearDamping { get; set; }
        public float AngularDamping { get; set; }

        public BodyType BodyType
        {
            get { return bodyType; }
            set
            {
                bodyType = value;
                if (value == BodyType.Static)
                {
                    V = Vector2.Zero;
                    W = 0f;
                }
                ResetMassData();
            }
        }

        /// <summary>The body origin (not the centre of mass).</summary>
        public Vector2 Position
        {
            get { return origin; }
            set { origin = value; Center = GetWorldPoint(LocalCenter); }
        }

        public float Rotation
        {
            get { return angle; }
            set { angle = value; Center = GetWorldPoint(LocalCenter); }
        }

        public Vector2 LinearVelocity { get { return V; } set { V = value; } }
        public float AngularVelocity { get { return W; } set { W = value; } }

        /// <summary>Replaces the mass of a dynamic body; as in Farseer 3.5 the inertia stays as the shapes gave it.</summary>
        public float Mass
        {
            get { return InvMass > 0f ? 1f / InvMass : 0f; }
            set
            {
                if (bodyType == BodyType.Dynamic)
                {
                    InvMass = value > 0f ? 1f / value : 1f;
                }
            }
        }

        public float Friction { set { foreach (var f in FixtureList) f.Friction = value; } }
        public float Restitution { set { foreach (var f in FixtureList) f.Restitution = value; } }
        public bool IsSensor { set { foreach (var f in FixtureList) f.IsSensor = value; } }
        public Category CollisionCategories { set { foreach (var f in FixtureList) f.CollisionCategories = value; } }
        public Category CollidesWith { set { foreach (var f in FixtureList) f.CollidesWith = value; } }

        public Fixture CreateFixture(Shape shape)
        {
            var fixture = new Fixture(this, shape);
            FixtureList.Add(fixture);
            ResetMassData();
            return fixture;
        }

        public void ApplyTorque(float torque)
        {
            if (bodyType == BodyType.Dynamic)
            {
                Torque += torque;
            }
        }

        internal void RaiseOnCollision(Fixture own, Fixture other, Contact contact)
        {
            var handler = OnCollision;
            if (handler != null)
            {
                handler(own, other, contact);
            }
        }

        internal Vector2 GetWorldPoint(Vector2 local) { return origin + PhysicsMath.Rotate(angle, local); }
        internal Vector2 GetLocalPoint(Vector2 world) { return PhysicsMath.Rotate(-angle, world - origin); }

        /// <summary>Moves the body by its centre of mass (used by the solver) and keeps the origin in step.</summary>
        internal void SetCenter(Vector2 center, float rotation)
        {
            Center = center;
            angle = rotation;
            origin = center - PhysicsMath.Rotate(angle, LocalCenter);
        }

        void ResetMassData()
        {
            InvMass = 0f;
            Inertia = 0f;
            InvI = 0f;
            LocalCenter = Vector2.Zero;
            if (bodyType == BodyType.Dynamic)
            {
                float mass = 0f, inertia = 0f;
                var center = Vector2.Zero;
                foreach (var f in FixtureList)
                {
                    float m, i;
                    Vector2 c;
                    f.Shape.ComputeMass(out m, out c, out i);
                    mass += m;
                    center += c * m;
                    inertia += i;
                }
                if (mass > 0f)
                {
                    center /= mass;
                }
                else
                {
                    mass = 1f;
                }
                InvMass = 1f / mass;
                Inertia = inertia - mass * Vector2.Dot(center, center);
                InvI = Inertia > 0f ? 1f / Inertia : 0f;
                LocalCenter = center;
            }
            Center = GetWorldPoint(LocalCenter);
        }
    }
}
