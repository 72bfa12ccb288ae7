/*
 * Builds a polygon record from a way tagged "place", with its id, a boundary made from the way's
 * nodes, the place value as Key and a fixed colour; any other way gives null.
 */
using OsmSharp;
using System.Drawing;
using QuaveNex.OSM.Extensions;
using BH.Engine.Geometry;
using BH.oM.Geometry;

namespace QuaveNex.OSM.Models.OsmPolygon
{
    public class MiscOsm : IOsmPolygon
    {
        public Polygon Boundary { get; init; }
        public string Key { get; init; }
        public string Type { get; init; }
        public long? Id { get; init; }
        public Color Color { get; init; }

        /// <summary>
        /// Only ways tagged "place" are accepted. The place value goes into Key, and Type stays
        /// null.
        /// </summary>
        public static IOsmPolygon? FromOsmWay(Way way, List<Node> allNodes)
        {
            string result = string.Empty;
            // With null tags the left side is null, and ?? true turns that into a rejection.
            if (!way.Tags?.TryGetValue("place", out result) ?? true)
            {
                return null;
            }

            // Node ids missing from allNodes are skipped, so an incomplete node list gives a
            // smaller boundary.
            var boundary = BH.Engine.Geometry.Create.Polygon(way.ToBHoMPoints(allNodes));


            return new MiscOsm()
            {
                Id = way.Id,
                Boundary = boundary,
                Key = result,
                Color = Colors.Misc
            };
        }
    }
}
