/*
 * Converts a way with a waterway tag into a polyline through its projected nodes. The tag's value
 * becomes Type, and a single waterway color is used.
 */
using OsmSharp;
using System.Drawing;
using QuaveNex.OSM.Extensions;
using BH.Engine.Geometry;
using BH.oM.Geometry;

namespace QuaveNex.OSM.Models.OsmPolyline
{
    public class WaterwayOsm : IOsmPolyline
    {
        public Polyline Centerline { get; init; }
        public string Type { get; init; }
        public long? Id { get; init; }
        public Color Color { get; init; }

        public static IOsmPolyline? FromOsmWay(Way way, List<Node> allNodes, List<string>? typeFilter = null)
        {
            if (way.Tags == null)
            {
                return null;
            }

            string result;

            // A missing waterway key returns null; any value, such as river or stream, is kept as
            // Type.
            if (!way.Tags.TryGetValue("waterway", out result))
            {
                return null;
            }

            return new WaterwayOsm()
            {
                Id = way.Id,
                Centerline = BH.Engine.Geometry.Create.Polyline(way.ToBHoMPoints(allNodes)),
                Type = result,
                Color = Colors.WaterWay,
            };
        }
    }
}
