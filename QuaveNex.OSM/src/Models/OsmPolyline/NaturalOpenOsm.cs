/*
 * Converts any way with a natural tag into an open polyline through its projected nodes. The tag's
 * value becomes Type, and one fixed natural color is used.
 */
using BH.oM.Geometry;
using OsmSharp;
using OsmSharp.Complete;
using System.Drawing;
using QuaveNex.OSM.Extensions;
using BH.Engine.Geometry;

namespace QuaveNex.OSM.Models.OsmPolyline
{
    public class NaturalOpenOsm : IOsmPolyline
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
            Color color;
            // Any natural value is accepted and the way is not checked for closure, so a closed
            // natural way also produces a polyline here.
            if (way.Tags.TryGetValue("natural", out result))
            {
                color = Colors.Natural;
            }
            else
            {
                return null;
            }

            return new NaturalOpenOsm()
            {
                Id = way.Id,
                Centerline = BH.Engine.Geometry.Create.Polyline(way.ToBHoMPoints(allNodes)),
                Type = result,
                Color = color
            };
        }
    }
}
