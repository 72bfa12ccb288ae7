/*
 * Turns a way carrying a tag from the natural closed-feature table into a polygon colored by that
 * table entry.
 */
using BH.Engine.Geometry;
using BH.oM.Geometry;
using OsmSharp;
using System.Drawing;
using QuaveNex.OSM.Extensions;

namespace QuaveNex.OSM.Models.OsmPolygon
{
    public class NaturalClosedOsm : IOsmPolygon
    {
        public Polygon Boundary { get; init; }
        public string Type { get; init; }
        public long? Id { get; init; }
        public Color Color { get; init; }

        public static IOsmPolygon? FromOsmWay(Way way, List<Node> allNodes)
        {
            // The first entry in table order wins, and Type records the matched key, not its
            // value. Null tags make every test false, which gives the default tuple and a null
            // result.
            var nat = Keys.NaturalClosedTagsAndColors.FirstOrDefault(x => way.Tags?.TryGetValue(x.tagKey, out _) ?? false);
            if (nat.tagKey == null && nat.color == default(Color))
            {
                return null;
            }

            var boundary = BH.Engine.Geometry.Create.Polygon(way.ToBHoMPoints(allNodes));

            return new NaturalClosedOsm()
            {
                Id = way.Id,
                Boundary = boundary,
                Type = nat.tagKey,
                Color = nat.color
            };
        }
    }
}
