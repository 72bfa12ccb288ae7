/*
 * Keeps the core model's roads and rights-of-way in step with incoming edits. One Run overload
 * takes TransitData keyed by centerline ID and removes, replaces or splits Road objects. The other
 * replaces, clears or splits the ROWs surface list. Both overloads split against the model's
 * divider curves plus every non-null study boundary.
 */
using QuaveNex.Core.Constants;
using QuaveNex.Core.Models;
using QuaveNex.Core.Pipeline.CreationData;
using BH.Engine.Geometry;
using BH.oM.Geometry;
using QuaveNex.BHoM.Geometry.Extensions;

namespace QuaveNex.Core.ModelEditActions
{
    internal class RoadAction : IModelEditAction
    {
        internal static void Run(List<TransitData> transitData, Enums.EditType editType)
        {
            // Edit types not listed here fall to default and are ignored without error.
            switch (editType)
            {
                case Enums.EditType.Remove:
                    RemoveFromCoreModel(transitData);
                    break;

                case Enums.EditType.Add:
                case Enums.EditType.Edit:
                    // Roads with the same centerline IDs are removed before new ones are created,
                    // so re-sending an ID replaces that road rather than duplicating it.
                    RemoveFromCoreModel(transitData);
                    AddToCoreModel(transitData);
                    break;

                case Enums.EditType.Divide:
                    // Only the IDs in transitData are used here; the matching model roads are
                    // split against the current splitter curves.
                    var splitters = GetCoreModelSplitters();
                    splitters.AddRange(splitters);
                    DivideRoads(transitData, splitters);
                    break;

                default:
                    break;
            }
        }

        private static List<ICurve> GetCoreModelSplitters()
        {
            var splitters = CoreModelSingelton.Instance.Dividers.Select(d => d.Curve).ToList();
            var studyBoundaries = CoreModelSingelton.Instance.Studies.Where(s => s.Boundary != null)
                .Select(x => x.Boundary).ToList();
            splitters.AddRange(studyBoundaries);
            return splitters;
        }

        private static void DivideRoads(List<TransitData> roadData, List<ICurve> splitters)
        {
            var divisionIDs = roadData.Select(x => x.ID).ToList();
            // Roads are picked by CenterLineId; IDs with no matching road are ignored.
            var roadsToDiv = CoreModelSingelton.Instance.Roads.Where(rd => divisionIDs.Contains(rd.CenterLineId))
                .ToList();

            var dividedRoads = new List<Road>();
            foreach (var road in roadsToDiv)
            {
                // Each piece is converted to a polycurve, and a new Road is built from it together
                // with the road it came from.
                var newRoads = road.Centerline.Split(splitters).Select(crv => crv.ToPolycurve())
                    .Select(cl => new Road(cl, road)).ToList();
                dividedRoads.AddRange(newRoads);
            }

            // Unlisted roads keep their order, and the split pieces are appended after them.
            var unchanged = CoreModelSingelton.Instance.Roads.Where(rd => !roadsToDiv.Contains(rd)).ToList();
            CoreModelSingelton.Instance.Roads = unchanged.Concat(dividedRoads).ToList();
        }

        internal static void Run(List<PlanarSurface> RoWs, Enums.EditType editType = Enums.EditType.Add)
        {
            List<ICurve> dividers;
            switch (editType)
            {
                case Enums.EditType.Add:
                    // Add replaces the whole ROW list with the given one; a null or empty list
                    // leaves the existing ROWs untouched.
                    if (RoWs == null || RoWs.Count == 0) return;
                    CoreModelSingelton.Instance.ROWs = RoWs;
                    break;

                case Enums.EditType.ClearAll:
                    CoreModelSingelton.Instance.ROWs.Clear();
                    break;

                case Enums.EditType.Divide:
                    dividers = GetCoreModelSplitters();
                    // The passed surfaces are split, not the stored ROWs, and the pieces become
                    // the new ROW list.
                    CoreModelSingelton.Instance.ROWs = RoWs.SelectMany(r => r.Split(dividers)).ToList();
                    break;

                default:
                    throw new NotImplementedException("RoadAction of " + editType.ToString() + "  not implemented");
            }
        }

        private static void AddToCoreModel(List<TransitData> roadData)
        {
            foreach (var data in roadData)
            {
                // If creation fails the road is skipped; because removal already ran, any earlier
                // road with that ID is gone.
                if (Road.TryCreateRoad(Create.PolyCurve(new[] { data.Centerline }), data.ID, data.RoadWidth,
                    out var road)) CoreModelSingelton.Instance.Roads.Add(road);
            }
        }

        private static void RemoveFromCoreModel(List<TransitData> roadData)
        {
            var ids = roadData.Select(x => x.ID).ToList();
            CoreModelSingelton.Instance.Roads.RemoveAll(r => ids.Contains(r.CenterLineId));
        }
    }
}
