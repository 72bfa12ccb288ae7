/*
 * Maps a tagged way to a land parcel polygon. Its type and color come from a superseding-tag
 * table, with the landuse value as the fallback.
 */
using OsmSharp;
using System.Drawing;
using QuaveNex.OSM.Extensions;
using BH.Engine.Geometry;
using BH.oM.Geometry;

namespace QuaveNex.OSM.Models.OsmPolygon
{
    public class LandParcelOsm : IOsmPolygon
    {
        public Polygon Boundary { get; init; }
        public string Type { get; init; }
        public long? Id { get; init; }
        public Color Color { get; init; }

        public static IOsmPolygon? FromOsmWay(Way way, List<Node> allNodes)
        {
            if (way.Tags == null)
            {
                return null;
            }

            string key;
            Color color;
            // FirstOrDefault yields a default tuple when no table key is on the way, so a match is
            // detected by either field being non-default.
            var superceder = Keys.SupercedingLanduseTagsAndColors.FirstOrDefault(x => way.Tags.ContainsKey(x.tagKey));
            if (superceder.tagKey != null || superceder.color != default(Color))
            {
                key = superceder.tagKey;
                color = superceder.color;
            }

            else if (way.Tags.TryGetValue("landuse", out var keyValue))
            {
                key = keyValue;
                color = Colors.DefaultLanduse;
            }
            else
            {
                return null;
            }

            // An amenity match takes the amenity tag's value; for example, amenity=school gives
            // Type school.
            if (key.Equals("amenity"))
            {
                key = way.Tags["amenity"];
            }

            var boundary = BH.Engine.Geometry.Create.Polygon(way.ToBHoMPoints(allNodes));
            if (boundary == null)
            {
                return null;
            }

            return new LandParcelOsm()
            {
                Id = way.Id,
                Boundary = boundary,
                Type = key,
                Color = color,
            };
        }
    }
}
