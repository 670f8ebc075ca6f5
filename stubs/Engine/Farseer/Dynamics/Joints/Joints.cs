// Stand-in for FarseerPhysics.Dynamics.Joints (Farseer Physics 3.5): the wheel joint (point on a line with a spring along it)
// and the revolute joint (a shared pin), solved with sequential impulses.
using System;
using Microsoft.Xna.Framework;
using FarseerPhysics.Common;

namespace FarseerPhysics.Dynamics.Joints
{
    public abstract class Joint
    {
        internal Body BodyA, BodyB;
        // Anchors in each body's frame (relative to the body origin).
        internal Vector2 LocalAnchorA, LocalAnchorB;
        protected Vector2 rA, rB;

        internal Joint(Body bodyA, Body bodyB)
        {
            BodyA = bodyA;
            BodyB = bodyB;
        }

        internal abstract void InitVelocity(float h);
        internal abstract void SolveVelocity();
        internal abstract void SolvePosition();

        /// <summary>Anchor arms from each centre of mass; returns the gap from anchor A to anchor B.</summary>
        protected Vector2 Arms()
        {
            rA = PhysicsMath.Rotate(BodyA.Rotation, LocalAnchorA - BodyA.LocalCenter);
            rB = PhysicsMath.Rotate(BodyB.Rotation, LocalAnchorB - BodyB.LocalCenter);
            return BodyB.Center + rB - BodyA.Center - rA;
        }

        protected void ApplyVelocity(Vector2 impulse, float angularA, float angularB)
        {
            BodyA.V -= impulse * BodyA.InvMass;
            BodyA.W -= BodyA.InvI * angularA;
            BodyB.V += impulse * BodyB.InvMass;
            BodyB.W += BodyB.InvI * angularB;
        }

        protected void ApplyPosition(Vector2 impulse, float angularA, float angularB)
        {
            BodyA.SetCenter(BodyA.Center - impulse * BodyA.InvMass, BodyA.Rotation - BodyA.InvI * angularA);
            BodyB.SetCenter(BodyB.Center + impulse * BodyB.InvMass, BodyB.Rotation + BodyB.InvI * angularB);
        }

        protected float Mass(float sa, float sb)
        {
            return BodyA.InvMass + BodyB.InvMass + BodyA.InvI * sa * sa + BodyB.InvI * sb * sb;
        }
    }

    /// <summary>
    /// Keeps body B's anchor on the line through A's anchor along the axis (fixed to A) and pulls it back to A's anchor with
    /// a spring of the given frequency and damping ratio. B turns freely.
    /// </summary>
    public class WheelJoint : Joint
    {
        readonly Vector2 localXAxis, localYAxis;
        Vector2 ax, ay;
        float sAx, sBx, sAy, sBy, mass, springMass, gamma, bias, impulse, springImpulse;

        public WheelJoint(Body bodyA, Body bodyB, Vector2 anchor, Vector2 axis, bool useWorldCoordinates)
            : base(bodyA, bodyB)
        {
            if (useWorldCoordinates)
            {
                LocalAnchorA = bodyA.GetLocalPoint(anchor);
                LocalAnchorB = bodyB.GetLocalPoint(anchor);
                localXAxis = Vector2.Normalize(PhysicsMath.Rotate(-bodyA.Rotation, axis));
            }
            else
            {
                LocalAnchorA = anchor;
                LocalAnchorB = bodyB.GetLocalPoint(bodyA.GetWorldPoint(anchor));
                localXAxis = Vector2.Normalize(axis);
            }
            localYAxis = PhysicsMath.Cross(1f, localXAxis);
        }

        /// <summary>The joint has no motor settings besides this switch; the game drives the wheels with torque.</summary>
        public bool MotorEnabled { get; set; }
        public float Frequency { get; set; }
        public float DampingRatio { get; set; }

        void Axes(Vector2 d)
        {
            ay = PhysicsMath.Rotate(BodyA.Rotation, localYAxis);
            sAy = PhysicsMath.Cross(d + rA, ay);
            sBy = PhysicsMath.Cross(rB, ay);
            ax = PhysicsMath.Rotate(BodyA.Rotation, localXAxis);
            sAx = PhysicsMath.Cross(d + rA, ax);
            sBx = PhysicsMath.Cross(rB, ax);
        }

        /// <summary>
        /// No motor row is solved, so MotorEnabled changes nothing here. With the motor on,
        /// Farseer's wheel joint drives the relative spin toward MotorSpeed, within MaxMotorTorque.
        /// </summary>
        internal override void InitVelocity(float h)
        {
            var d = Arms();
            Axes(d);
            mass = Mass(sAy, sBy);
            mass = mass > 0f ? 1f / mass : 0f;
            springMass = 0f;
            bias = 0f;
            gamma = 0f;
            float invMassX = Mass(sAx, sBx);
            if (Frequency > 0f && invMassX > 0f)
            {
                float m = 1f / invMassX;
                float omega = 2f * MathHelper.Pi * Frequency;
                float k = m * omega * omega;
                gamma = h * (2f * m * DampingRatio * omega + h * k);
                gamma = gamma > 0f ? 1f / gamma : 0f;
                bias = Vector2.Dot(d, ax) * h * k * gamma;
                springMass = 1f / (invMassX + gamma);
            }
            else
            {
                springImpulse = 0f;
            }
            ApplyVelocity(ay * impulse + ax * springImpulse, impulse * sAy + springImpulse * sAx, impulse * sBy + springImpulse * sBx);
        }

        internal override void SolveVelocity()
        {
            float cdot = Vector2.Dot(ax, BodyB.V - BodyA.V) + sBx * BodyB.W - sAx * BodyA.W;
            float lambda = -springMass * (cdot + bias + gamma * springImpulse);
            springImpulse += lambda;
            ApplyVelocity(ax * lambda, lambda * sAx, lambda * sBx);

            cdot = Vector2.Dot(ay, BodyB.V - BodyA.V) + sBy * BodyB.W - sAy * BodyA.W;
            lambda = -mass * cdot;
            impulse += lambda;
            ApplyVelocity(ay * lambda, lambda * sAy, lambda * sBy);
        }

        internal override void SolvePosition()
        {
            var d = Arms();
            Axes(d);
            float k = Mass(sAy, sBy);
            float lambda = k > 0f ? -Vector2.Dot(d, ay) / k : 0f;
            ApplyPosition(ay * lambda, lambda * sAy, lambda * sBy);
        }
    }

    /// <summary>Pins a point of body B to a point of body A; both turn freely about it.</summary>
    public class RevoluteJoint : Joint
    {
        /// <summary>
        /// Only the point-to-point constraint is solved. Farseer's revolute joint also offers a
        /// motor and lower and upper angle limits, which this stub lacks.
        /// </summary>
        Vector2 impulse;
        float k11, k12, k22;

        internal RevoluteJoint(Body bodyA, Body bodyB, Vector2 localAnchorA, Vector2 localAnchorB)
            : base(bodyA, bodyB)
        {
            LocalAnchorA = localAnchorA;
            LocalAnchorB = localAnchorB;
        }

        void Matrix()
        {
            float m = BodyA.InvMass + BodyB.InvMass, iA = BodyA.InvI, iB = BodyB.InvI;
            k11 = m + iA * rA.Y * rA.Y + iB * rB.Y * rB.Y;
            k12 = -iA * rA.X * rA.Y - iB * rB.X * rB.Y;
            k22 = m + iA * rA.X * rA.X + iB * rB.X * rB.X;
        }

        Vector2 Solve(Vector2 b)
        {
            float det = k11 * k22 - k12 * k12;
            det = det != 0f ? 1f / det : 0f;
            return new Vector2(det * (k22 * b.X - k12 * b.Y), det * (k11 * b.Y - k12 * b.X));
        }

        void Apply(Vector2 p, bool position)
        {
            if (position) ApplyPosition(p, PhysicsMath.Cross(rA, p), PhysicsMath.Cross(rB, p));
            else ApplyVelocity(p, PhysicsMath.Cross(rA, p), PhysicsMath.Cross(rB, p));
        }

        internal override void InitVelocity(float h)
        {
            Arms();
            Matrix();
            Apply(impulse, false);
        }

        internal override void SolveVelocity()
        {
            var cdot = BodyB.V + PhysicsMath.Cross(BodyB.W, rB) - BodyA.V - PhysicsMath.Cross(BodyA.W, rA);
            var lambda = -Solve(cdot);
            impulse += lambda;
            Apply(lambda, false);
        }

        internal override void SolvePosition()
        {
            var c = Arms();
            Matrix();
            Apply(-Solve(c), true);
        }
    }
}
