/*
 * A reusable building template holds a building modelled near the origin and its frontage width.
 * Its plan convex hull is computed once at construction, so every placed instance reuses it for
 * fit tests. FromFootprint extrudes a footprint into an envelope mesh and stacks one floor surface
 * per storey. CreateInstance pairs the template with a placement transform.
 */
using QuaveNex.Core.Factories.Models;
using QuaveNex.Core.Models;
using BH.Engine.Geometry;
using BH.oM.Geometry;

namespace QuaveNex.Core.Factories.Models
{
    public class BuildingDefinition
    {
        public BuildingDefinition(Building buildingNearOrigin, double frontageWidth)
        {
            Building = buildingNearOrigin;
            FrontageWidth = frontageWidth;
            Transform = BH.oM.Geometry.TransformMatrix.Identity;
            FootprintConvexHull = CalculateConvexHull(buildingNearOrigin);
        }

        public Building Building { get; }
        public double FrontageWidth { get; }
        public TransformMatrix Transform { get; }

        public Polyline FootprintConvexHull { get; }

        public BuildingInstance CreateInstance(TransformMatrix transform)
        {
            return new BuildingInstance(this, transform);
        }

        private static Polyline CalculateConvexHull(Building building)
        {
            // All envelope vertices are flattened to XY before the hull is taken, so the hull is
            // the plan outline of the whole massing.
            return Compute.ConvexHull(building.Envelope.Vertices.Select(x => x.ProjectToXY()).ToList());
        }

        public static BuildingDefinition FromFootprint(PolyCurve buildingFootprint, int floorCount, double floorHeight, double frontageWidth)
        {
            Mesh envelopeMesh = BuildingLayoutFactoryBase.CreateEnvelopeMesh(buildingFootprint, floorCount, floorHeight);

            PlanarSurface mainFloorSurface = Create.PlanarSurface(buildingFootprint);
            List<PlanarSurface> floorSurfaces = new List<PlanarSurface>();

            // Floors sit at heights 0, h, 2h and so on, e.g. 3 floors at 3.6 give 0, 3.6 and 7.2.
            for (double i = 0; i < floorCount; i++)
            {
                floorSurfaces.Add(mainFloorSurface.Translate(BH.oM.Geometry.Vector.ZAxis * floorHeight * i));
            }


            return new BuildingDefinition(new Building(envelopeMesh, floorSurfaces, floorHeight), frontageWidth);
        }
    }
}
