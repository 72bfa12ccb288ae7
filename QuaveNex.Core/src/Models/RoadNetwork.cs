/*
 * Builds a right-of-way outline for each road from its centerline and width, shaped by the roads
 * that share its start or end point. Construction resets every road's RoW, then visits roads in
 * list order. Neighbours earlier in the list offer their new RoW boundary, and a neighbour whose
 * RoW is null offers its centerline. Each outline is a PlanarSurface stored on its road and
 * collected in CombinedRoWs.
 */
using BH.Engine.Geometry;
using BH.oM.Geometry;

namespace QuaveNex.Core.Models
{
    public class RoadNetwork
    {
        public List<Road> Roads { get; set; }
        /// <summary>
        /// Filled by CalculateRoWInNetwork with one outline per road, in Roads order.
        /// </summary>
        public List<PlanarSurface> CombinedRoWs { get; set; }

        public RoadNetwork(List<Road> roads)
        {
            Roads = roads;

            // Every road's RoW is reset on construction, so no outline carried in from elsewhere
            // is used, then rebuilt within the network.
            ResetROWs();
            CalculateRoWInNetwork();
        }

        private void ResetROWs()
        {
            Roads.ForEach(r => r.ResetRoW());
        }

        private void CalculateRoWInNetwork()
        {
            CombinedRoWs = new List<PlanarSurface>();
            for(int i = 0; i < Roads.Count; i++)
            {
                Road currentRoad = Roads[i];

                // Associated road (either the boundary of a road or its centerline)
                List<Road> associatedRoads = GetAdjacentRoads(currentRoad, RoadEnd.Start);

                Point startPt = currentRoad.Centerline.StartPoint();

                // Get the boundaries of the roads that meet the currentRoad
                List<ICurve> associatedBoundaries = associatedRoads.Select(r => r.RoW == null ? r.Centerline : r.RoW.ExternalBoundary).ToList();
                // Find intersections between above roads' boundaries and currentRoad centerline offset by its ROW
                PolyCurve offsetCenterline = currentRoad.Centerline.Offset(currentRoad.Width / 2, Vector.ZAxis);
                // The side line lies half the road width from the centerline, and its crossings
                // with the neighbours' curves mark where this side meets them.
                List<Point> associatedRoadIntersections = IntersectsICurves(offsetCenterline, associatedBoundaries);

                // Extend centerline to meet these intersections
                if (associatedRoadIntersections.Any())
                {
                    double minDistToStart = associatedRoadIntersections.Min(pt => pt.Distance(startPt));
                    // The distance is measured from the centerline start, not the side line's
                    // start, and is added at the side line's start, so a nearest crossing 3 units
                    // away extends it by 3.
                    offsetCenterline = offsetCenterline.Extend(minDistToStart, 0);
                }

                //Repeat for end point
                List<Road> associatedRoadsFromEnd = GetAdjacentRoads(currentRoad, RoadEnd.End);

                Point endPt = currentRoad.Centerline.EndPoint();

                associatedBoundaries = associatedRoadsFromEnd.Select(r => r.RoW == null ? r.Centerline : r.RoW.ExternalBoundary).ToList();
                // The opposite side uses the negated offset and is extended only at its end.
                PolyCurve offsetCenterlineFromEnd = currentRoad.Centerline.Offset(-currentRoad.Width / 2, Vector.ZAxis);
                associatedRoadIntersections = IntersectsICurves(offsetCenterlineFromEnd, associatedBoundaries);

                if (associatedRoadIntersections.Any())
                {
                    double minDistToEnd = associatedRoadIntersections.Min(pt => pt.Distance(endPt));
                    offsetCenterlineFromEnd = offsetCenterlineFromEnd.Extend(0, minDistToEnd);
                }

                // Only endpoints are used, so the outline is a six-vertex polygon: centerline
                // start, the first side from start to end, centerline end, then the opposite side
                // from end back to start.
                var row = new PlanarSurface(new Polygon(new List<Point>()
                {
                    currentRoad.Centerline.StartPoint(),
                    offsetCenterline.StartPoint(),
                    offsetCenterline.EndPoint(),
                    currentRoad.Centerline.EndPoint(),
                    offsetCenterlineFromEnd.EndPoint(),
                    offsetCenterlineFromEnd.StartPoint()
                }), new List<ICurve>());
                currentRoad.RoW = row;
                CombinedRoWs.Add(row);
            }
        }

        /// <summary>
        /// Collects every intersection of curve with each set member, keeping duplicates, and an
        /// empty set gives an empty list.
        /// </summary>
        public static List<Point> IntersectsICurves(PolyCurve curve, IEnumerable<ICurve> curveSet)
        {
            List<Point> output = new List<Point>();
            foreach (ICurve c in curveSet)
                output.AddRange(curve.ICurveIntersections(c));

            return output;
        }
        
        private List<Road> GetAdjacentRoads(Road road, RoadEnd end, double tolerance = 0.00001)
        {
            Point connectionPt = end switch
            {
                RoadEnd.Start => road.Centerline.StartPoint(),
                RoadEnd.End => road.Centerline.EndPoint()
            };

            // Matches either end of every road within tolerance, so the road itself is always in
            // the result.
            return Roads.FindAll(r => r.Centerline.StartPoint().Distance(connectionPt) < tolerance || r.Centerline.EndPoint().Distance(connectionPt) < tolerance);
        }
    }
}
