/*
 * Extension helpers that turn OsmSharp ways and nodes into BHoM geometry in metres. ToBHoMPoints
 * resolves a way's node ids against a supplied node list and projects each resolved node through
 * ToMeterPointProjNet, so the model factories get points in way order, already in UTM metres.
 * HasLanduse and IsClosed are tag and topology checks on the raw OSM objects.
 */
using OsmSharp;
using System.Drawing;
using BH.oM.Geometry;
using Keys = QuaveNex.OSM.Keys;
using Point = BH.oM.Geometry.Point;

namespace QuaveNex.OSM.Extensions
{
    public static class WayExtensions
    {
        /// <summary>
        /// True only when tags exist, contain a landuse key, and its value is not the empty string;
        /// null tags make the null-coalescing yield false.
        /// </summary>
        public static bool HasLanduse(this OsmGeo geo)
        {
            string landuseValue = string.Empty;
            return (geo.Tags?.TryGetValue("landuse", out landuseValue) ?? false) && landuseValue != string.Empty;
        }

        /// <summary>
        /// Ids with no matching node are skipped, because a lookup miss yields an empty group. A
        /// node id that appears twice in the supplied list yields two points, and a closed way's
        /// repeated end id yields its point again.
        /// </summary>
        public static List<Point> ToBHoMPoints(this Way way, List<Node> nodes)
        {
            // Pre-filter and group nodes by their IDs
            var nodeIds = way.Nodes.ToList();
            // Nodes with a null Id are tested as id 0.
            var filteredNodeLookup = nodes
                .Where(node => nodeIds.Contains(node.Id ?? 0))
                .ToLookup(node => node.Id);

            // Retrieve filtered nodes in the order of the way
            var filteredNodes = nodeIds
                .SelectMany(x => filteredNodeLookup[x])
                .ToList();

            // Project nodes to meter points
            return filteredNodes
                .Select(x => x.ToMeterPointProjNet())
                .ToList();
        }

        static Point ToMeterPointProjNet(this Node node)
        {
            // Geographic coordinates (WGS84) are projected into the matching UTM zone

            ProjNet.CoordinateSystems.GeographicCoordinateSystem geoCS = ProjNet.CoordinateSystems.GeographicCoordinateSystem.WGS84;
            // Six-degree UTM zones are counted from 180° west; for example, longitude 13.4 gives
            // floor(193.4 / 6) + 1 = 33. Reading .Value throws when the node has no coordinates.
            int zoneNumber = (int)Math.Floor((node.Longitude.Value + 180) / 6) + 1;
            bool northern = node.Latitude.Value >= 0;
            ProjNet.CoordinateSystems.ProjectedCoordinateSystem projCS = ProjNet.CoordinateSystems.ProjectedCoordinateSystem.WGS84_UTM(zoneNumber, northern);

            ProjNet.CoordinateSystems.Transformations.ICoordinateTransformation coordinateTransformation = new ProjNet.CoordinateSystems.Transformations.CoordinateTransformationFactory().CreateFromCoordinateSystems(geoCS, projCS);

            var lonLat = new double[] { node.Longitude.Value, node.Latitude.Value };

            var projectedCoordinate = coordinateTransformation.MathTransform.Transform(lonLat);

            return BH.Engine.Geometry.Create.Point(projectedCoordinate[0], projectedCoordinate[1], 0);
        }

        static Point ToMeterPointPackage(this Node node)
        {
            var coordinate = new CoordinateSharp.Coordinate(node.Latitude.Value, node.Longitude.Value);
            double meterX = coordinate.UTM.Easting;
            double meterY = coordinate.UTM.Northing;

            return BH.Engine.Geometry.Create.Point(meterX, meterY, 0);
        }

        static Point ToMeterPoint(Node node)
        {
            if (!node.Latitude.HasValue || !node.Longitude.HasValue)
            {
                return null;
            }
            double metersPerDegree = 111320;
            double meterY = metersPerDegree * node.Latitude.Value;

            double oneDegreLongitudinalInMeter = 40075000 * Math.Cos(node.Latitude.Value) / 360;
            double meterX = node.Longitude.Value * oneDegreLongitudinalInMeter;

            return BH.Engine.Geometry.Create.Point(meterY, meterX, 0);
        }

        public static bool IsClosed(this Way way)
        {
            if (way.Nodes.Length > 1)
            {
                var first = way.Nodes[0];
                var last = way.Nodes[way.Nodes.Length - 1];

                return first == last;
            }
            return false;
        }
    }
}
