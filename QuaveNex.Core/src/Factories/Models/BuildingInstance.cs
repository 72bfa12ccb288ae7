/*
 * Places a shared definition with a transform and holds only those two. Each call transforms
 * geometry afresh: GetBuilding returns the moved building, and GetConvexHull returns the cached
 * hull moved the same way as a closed polygon.
 */
using BH.Engine.Geometry;
using BH.oM.Geometry;

namespace QuaveNex.Core.Factories.Models
{
    public class BuildingInstance
    {
        public BuildingInstance(BuildingDefinition definition, TransformMatrix transform)
        {
            Definition = definition;
            Transform = transform;
        }

        public BuildingDefinition Definition { get; }
        public TransformMatrix Transform { get; }

        public QuaveNex.Core.Models.Building GetBuilding()
        {
            return Definition.Building.Transformed(Transform);
        }

        public Polygon GetConvexHull()
        {
            return Create.Polygon(Query.Vertices(Modify.Transform(Definition.FootprintConvexHull, Transform)));
        }
    }
}
