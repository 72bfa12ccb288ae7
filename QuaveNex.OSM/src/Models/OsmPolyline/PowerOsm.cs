/*
 * Converts a way with a power tag into a polyline through its projected nodes. The tag's value
 * becomes Type, and a single power color is used.
 */
using OsmSharp;
using System.Drawing;
using QuaveNex.OSM.Extensions;
using BH.Engine.Geometry;
using BH.oM.Geometry;

namespace QuaveNex.OSM.Models.OsmPolyline
{
    public class PowerOsm : IOsmPolyline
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

            // Ways with null tags were already rejected; here a missing power key also returns
            // null rather than an empty model.
            if (!way.Tags.TryGetValue("power", out result))
            {
                return null;
            }

            return new PowerOsm()
            {
                Id = way.Id,
                Centerline = BH.Engine.Geometry.Create.Polyline(way.ToBHoMPoints(allNodes)),
                Type = result,
                Color = Colors.Power,
            };
        }
    }
}
