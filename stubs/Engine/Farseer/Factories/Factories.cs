// Stand-in for FarseerPhysics.Factories (Farseer Physics 3.5): BodyFactory and JointFactory, the helpers the game builds with.
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;

namespace FarseerPhysics.Factories
{
    public static class BodyFactory
    {
        /// <summary>A static body whose single fixture is the line through the vertices.</summary>
        public static Body CreateChainShape(World world, Vertices vertices)
        {
            var body = new Body(world);
            body.CreateFixture(new ChainShape(vertices));
            return body;
        }

        public static Body CreateCircle(World world, float radius, float density, Vector2 position, BodyType bodyType = BodyType.Static)
        {
            var body = new Body(world, position, 0f, bodyType);
            body.CreateFixture(new CircleShape(radius, density));
            return body;
        }

        /// <summary>A static box of the full width and height, centred on position.</summary>
        public static Body CreateRectangle(World world, float width, float height, float density, Vector2 position)
        {
            var body = new Body(world, position);
            body.CreateFixture(new PolygonShape(PolygonTools.CreateRectangle(width / 2f, height / 2f), density));
            return body;
        }
    }

    public static class JointFactory
    {
        /// <summary>Pins bodyB's local anchor to the same world point on bodyA.</summary>
        public static RevoluteJoint CreateRevoluteJoint(World world, Body bodyA, Body bodyB, Vector2 anchor)
        {
            return CreateRevoluteJoint(world, bodyA, bodyB, bodyA.GetLocalPoint(bodyB.GetWorldPoint(anchor)), anchor, false);
        }

        public static RevoluteJoint CreateRevoluteJoint(World world, Body bodyA, Body bodyB, Vector2 anchorA, Vector2 anchorB, bool useWorldCoordinates)
        {
            var joint = useWorldCoordinates
                ? new RevoluteJoint(bodyA, bodyB, bodyA.GetLocalPoint(anchorA), bodyB.GetLocalPoint(anchorB))
                : new RevoluteJoint(bodyA, bodyB, anchorA, anchorB);
            world.AddJoint(joint);
            return joint;
        }
    }
}
