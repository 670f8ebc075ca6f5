/*
 * Defines the level-2 truck by filling in the Vehicle fields that InitStats sets and by building
 * its physics body from polygon fixtures. InitStats assigns identity, default part colors and part
 * placement, then hands off to the base implementation. CreateVertices adds fixtures to a Body it
 * is given and multiplies each point by the scale it receives. The two methods share no state in
 * this class.
 */
using Cocos2D;

using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;

using Microsoft.Xna.Framework;

namespace Zenvodor.CrazyDrivingBase.Domain.Vehicles
{
    public class Truck02 : Vehicle
    {
        /// <summary>
        /// Sets every field first and calls base.InitStats last, so the base implementation runs
        /// only after this truck's code, level, colors and part positions are in place.
        /// </summary>
        public override void InitStats()
        {
            this.Code = "truck02";
            this.Name = "Marsha";
            this.Description = "";
            this.Level = 2;
            this.VehicleClass = "truck";

            // default colors for specific building parts
            if (this.PartsColors == null || this.PartsColors.Count == 0)
            {
                // Reached only when no colors are present, so colors assigned before InitStats are
                // kept; a fresh list replaces a null or empty one with the three named parts.
                this.PartsColors = new System.Collections.Generic.List<PartColor>();
                this.PartsColors.Add(new PartColor("body", new CCColor3B(255, 60, 0)));
                this.PartsColors.Add(new PartColor("glass", CCColor3B.Gray));
                this.PartsColors.Add(new PartColor("rims", CCColor3B.Gray));
            }

            // A new VehiclePartsLocation is created on every call, so any earlier placement is
            // discarded rather than merged.
            this.PartsLocation = new VehiclePartsLocation();
            this.PartsLocation.WheelRearLocation = new CCPoint(29.1f, -1.7f);
            // Both wheels share a Y of -1.7, and the front wheel sits 71.4 - 29.1 = 42.3 units
            // ahead of the rear one.
            this.PartsLocation.WheelFrontLocation = new CCPoint(71.4f, -1.7f);

            this.PartsLocation.WheelRearSize = new CCSize(15.1f, 15.1f);
            this.PartsLocation.WheelFrontSize = new CCSize(15.1f, 15.1f);

            this.PartsLocation.ExhaustLocation = new CCPoint(8.9f, 20.7f);

            this.PartsLocation.SpoilerLocation = new CCPoint(15.4f, 97.3f);

            this.PartsLocation.AirTopLocation = new CCPoint(39.7f, 97f);
            this.PartsLocation.AirTopRotation = -6f;
            this.PartsLocation.AirTopScale = 0.8f;

            this.PartsLocation.AirFrontLocation = new CCPoint(79.3f, 92f);
            this.PartsLocation.AirFrontScale = 0.6f;

            this.PartsLocation.BumperFrontLocation = new CCPoint(91.1f, 12f);
            this.PartsLocation.BumperFrontScale = 0.6f;

            this.PartsLocation.BumperMiddleLocation = new CCPoint(50f, 9.3f);
            this.PartsLocation.BumperMiddleScale = 0.78f;

            this.PartsLocation.BumperRearLocation = new CCPoint(9.4f, 14f);
            this.PartsLocation.BumperRearScale = 0.4f;

            base.InitStats();
        }

        /// <summary>
        /// Builds the collision outline as four polygons with density 1, all on the same body; each
        /// point is multiplied by scale, so with scale 2 the point (-9.16, -3.59) becomes (-18.32,
        /// -7.18).
        /// </summary>
        public override void CreateVertices(Body body, float scale)
        {
            Vertices partVertices = null;
            PolygonShape partShape = null;

            partVertices = new Vertices();
            partVertices.Add(new Vector2(-9.16f, -3.59f) * scale);
            partVertices.Add(new Vector2(-6.47f, -4.19f) * scale);
            partVertices.Add(new Vector2(-4.53f, -2.34f) * scale);
            partVertices.Add(new Vector2(-6.62f, 4.47f) * scale);
            partVertices.Add(new Vector2(-8.06f, 4.12f) * scale);
            partVertices.Add(new Vector2(-8.69f, 3.22f) * scale);
            partVertices.Add(new Vector2(-9.12f, 0.53f) * scale);
            partShape = new PolygonShape(partVertices, 1f);
            // This piece and the next reuse the corners (-6.62, 4.47) and (-4.53, -2.34), so they
            // meet along a shared edge with no gap.
            body.CreateFixture(partShape);

            partVertices = new Vertices();
            partVertices.Add(new Vector2(7.91f, 3.75f) * scale);
            partVertices.Add(new Vector2(4.81f, 4.44f) * scale);
            partVertices.Add(new Vector2(-6.62f, 4.47f) * scale);
            partVertices.Add(new Vector2(-4.53f, -2.34f) * scale);
            partVertices.Add(new Vector2(4.69f, -2.41f) * scale);
            partVertices.Add(new Vector2(9.66f, -2.06f) * scale);
            partVertices.Add(new Vector2(9.44f, -0.12f) * scale);
            partShape = new PolygonShape(partVertices, 1f);
            body.CreateFixture(partShape);

            partVertices = new Vertices();
            partVertices.Add(new Vector2(6.44f, -4.25f) * scale);
            partVertices.Add(new Vector2(9.03f, -4.22f) * scale);
            partVertices.Add(new Vector2(9.5f, -3.53f) * scale);
            partVertices.Add(new Vector2(9.66f, -2.06f) * scale);
            partVertices.Add(new Vector2(4.69f, -2.41f) * scale);
            partShape = new PolygonShape(partVertices, 1f);
            body.CreateFixture(partShape);

            // Fills the span under the middle piece along its lower edge from (-4.53, -2.34) to
            // (4.69, -2.41), the same two points the middle piece uses.
            partVertices = new Vertices();
            partVertices.Add(new Vector2(-2.81f, -4.25f) * scale);
            partVertices.Add(new Vector2(2.91f, -4.22f) * scale);
            partVertices.Add(new Vector2(4.69f, -2.41f) * scale);
            partVertices.Add(new Vector2(-4.53f, -2.34f) * scale);
            partShape = new PolygonShape(partVertices, 1f);
            body.CreateFixture(partShape);
        }
    }
}
