// Stand-in for FarseerPhysics.Dynamics.Fixture (Farseer Physics 3.5): a shape on a body with its material and collision filter.
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;

namespace FarseerPhysics.Dynamics
{
    public class Fixture
    {
        /// <summary>
        /// Friction, Restitution, IsSensor and CollidesWith are internal fields here, and
        /// CollisionCategories has an internal setter. In Farseer all five are public fixture
        /// properties.
        /// </summary>
        internal float Friction = 0.2f;
        internal float Restitution;
        internal bool IsSensor;
        internal Category CollidesWith = Category.All;

        // World-space cache, refreshed before each collision pass: bounding box, polygon corners and normals.
        internal Vector2 Lo, Hi;
        internal Vector2[] WV, WN;

        internal Fixture(Body body, Shape shape)
        {
            Body = body;
            Shape = shape;
            CollisionCategories = Category.Cat1;
        }

        public Body Body { get; private set; }
        public Shape Shape { get; private set; }
        public Category CollisionCategories { get; internal set; }

        internal void Synchronize(float margin)
        {
            var circle = Shape as CircleShape;
            if (circle != null)
            {
                var r = new Vector2(circle.Radius + margin);
                Lo = Body.Position - r;
                Hi = Body.Position + r;
                return;
            }
            var poly = Shape as PolygonShape;
            var local = poly != null ? poly.V : ((ChainShape)Shape).V;
            if (WV == null || WV.Length != local.Length)
            {
                WV = new Vector2[local.Length];
                WN = new Vector2[local.Length];
            }
            Lo = new Vector2(float.MaxValue);
            Hi = new Vector2(float.MinValue);
            for (int i = 0; i < local.Length; i++)
            {
                WV[i] = Body.GetWorldPoint(local[i]);
                if (poly != null)
                {
                    WN[i] = PhysicsMath.Rotate(Body.Rotation, poly.N[i]);
                }
                Lo = Vector2.Min(Lo, WV[i]);
                Hi = Vector2.Max(Hi, WV[i]);
            }
            Lo -= new Vector2(margin);
            Hi += new Vector2(margin);
        }
    }
}
