/*
 * Places copies of the configured building definitions one after another along a generator edge,
 * cycling through the definitions, until the summed built-up area reaches the required GFA or the
 * edge runs out. At each step it samples a point and tangent at the current distance along the
 * edge, builds a local frame there, and transforms the current definition into an instance. A
 * candidate is kept only if its convex hull lies inside the site and misses the setback-grown hull
 * of the last kept building. Otherwise the distance creeps forward and the next definition is
 * tried.
 */
using QuaveNex.BHoM.Geometry;
using QuaveNex.BHoM.Geometry.Extensions;
using QuaveNex.Core.Models;
using QuaveNex.Core.Pipeline.CreationData;
using BH.Engine.Geometry;
using BH.oM.Geometry;
using AIQ.Primitives.Extensions;
using QuaveNex.Core.Extensions;
using QuaveNex.Core.Factories.Models;
using AIQ.Primitives;

namespace QuaveNex.Core.Factories
{
    public class BuildingsAlongRoadFactory : BuildingLayoutFactoryBase
    {
        private BuildingAlongRoadConfig _config;
        public BuildingsAlongRoadFactory(BuildingAlongRoadConfig config)
        {
            _config = config;
        }

        public new BuildingLayout Generate(PolyCurve site, PolyCurve generatorEdge, Guid? siteId = null)
        {
            double siteArea = site.Area();

            double requiredGFA = GetRequiredGFA(_config.TargetMode, _config.TargetGFA, _config.TargetFAR, siteArea);

            // Definitions must be non-empty, since Min here and the index below throw on an empty
            // list.
            double minBuildingBUA = _config.Definitions.Min(def => def.Building.BUA());

            // Starts half of the first frontage along the edge, so a definition whose frontage is
            // centred on its origin begins flush with the edge start.
            double accumulatedOuterFrontage = _config.Definitions[0].FrontageWidth / 2;

            double accumulatedGFA = 0;

            int currentBuildingDefinitionIndex = 0;

            double generatorEdgeLength = generatorEdge.Length();
            Vector XYplaneNormal = Vector.ZAxis;

            List<BuildingInstance> buildingInstances = new List<BuildingInstance>();

            while (accumulatedGFA < requiredGFA)
            {
                // Wraps the index back to 0 because it is incremented before the acceptance tests
                // below, whether or not the candidate is kept.
                currentBuildingDefinitionIndex = currentBuildingDefinitionIndex < _config.Definitions.Count ? currentBuildingDefinitionIndex : 0;
                BuildingDefinition currentBuildingDefinition = _config.Definitions[currentBuildingDefinitionIndex];

                BuildingDefinition nextBuildingDefinition = GetNextDefinition(currentBuildingDefinitionIndex);

                // This is the centre-to-centre spacing to the following building: half of each
                // frontage, e.g. frontages 20 and 30 give 25.
                var semiOuterFrontage = (currentBuildingDefinition.FrontageWidth + nextBuildingDefinition.FrontageWidth) / 2;

                // The position is checked before sampling, so no point past the edge end is
                // requested.
                if (accumulatedOuterFrontage > generatorEdgeLength)
                    break;

                Point sampledPoint = generatorEdge.PointAtLength(accumulatedOuterFrontage);
                Vector tangentVector = generatorEdge.TangentAtLength(accumulatedOuterFrontage)!;
                // Turning the tangent 90 degrees about Z gives the in-plan perpendicular, used as
                // the second frame axis so buildings face away from the edge line.
                Vector surfaceNormal = tangentVector.Rotate((Math.PI / 2), XYplaneNormal);

                TransformMatrix transform = BH.Engine.Geometry.Create.OrientationMatrixGlobalToLocal(BH.Engine.Geometry.Create.CartesianCoordinateSystem(sampledPoint, tangentVector, surfaceNormal));

                BuildingInstance buildingInstance = currentBuildingDefinition.CreateInstance(transform);
                // The hull vertices, not the full mesh, are used for both the site-containment and
                // the clash tests.
                var currentSketchedFootprint = buildingInstance.GetConvexHull().Vertices.ToList();
                currentBuildingDefinitionIndex++;

                // if sampled point is not in site

                if (!site.IsContaining(currentSketchedFootprint))
                {
                    // A rejected candidate moves the position on by a quarter of the combined
                    // frontages, e.g. 10 for two 20-wide frontages, so the next definition is
                    // tried a little further along.
                    accumulatedOuterFrontage += (semiOuterFrontage / 2);
                    continue;
                }
                else if (buildingInstances.Count == 0)
                {
                    // The first building that fits is accepted even if its area alone exceeds the
                    // required GFA.
                    buildingInstances.Add(buildingInstance);
                    accumulatedOuterFrontage += semiOuterFrontage;
                    accumulatedGFA += buildingInstance.Definition.Building.BUA();
                    continue;
                }
                // if sampled point in site and buildings are clashing...
                else if (buildingInstances[buildingInstances.Count - 1].GetConvexHull().IOffsetSafe(_config.Setback).IIsContainingAny(currentSketchedFootprint))
                {
                    accumulatedOuterFrontage += (semiOuterFrontage / 2);
                    continue;
                }
                else
                {
                    double currentBuildingBUA = buildingInstance.Definition.Building.BUA();

                    // Overshoot rule, e.g. required 1000 and accumulated 700. With a 400 candidate
                    // and a 200 minimum, 900 is below 1000, so the candidate is skipped and the
                    // next definition is tried at the same position. With a 350 minimum, the loop
                    // stops.
                    if (accumulatedGFA + currentBuildingBUA > requiredGFA)
                    {
                        if (accumulatedGFA + minBuildingBUA < requiredGFA)
                        {
                            // skip adding the current building and continue to the next one
                            continue;
                        }
                        else
                        {
                            // return a building layout with the current buildings
                            break;
                        }
                    }

                    buildingInstances.Add(buildingInstance);
                    accumulatedOuterFrontage += semiOuterFrontage;
                    accumulatedGFA += currentBuildingBUA;
                }
            }

            // Each instance's transform is applied to its definition's building only at this
            // point.
            List<Building> buildings = buildingInstances.Select(x => x.GetBuilding()).ToList();

            // The site is passed as both the site and the setback boundary, and a fresh Guid is
            // used when no siteId is given.
            return new BuildingLayout(site, site, buildings, siteId ?? Guid.NewGuid());
        }

        /// <summary>
        /// Returns the definition right after currentIndex, wrapping to 0 after
        /// the last.
        /// </summary>
        private BuildingDefinition GetNextDefinition(int currentIndex)
        {
            int nextIndex = currentIndex < _config.Definitions.Count - 1 ? currentIndex + 1 : 0;

            return _config.Definitions[nextIndex];
        }
    }
}
