/*
 * Classifies a way as transit by the first key from the transit table that it carries. It then
 * builds a centerline with that key as Type, the key's value as SubType, and an optional parsed
 * width. Roads get their color per highway value rather than per key.
 */
using OsmSharp;
using System.Drawing;
using QuaveNex.OSM.Extensions;
using BH.Engine.Geometry;
using BH.oM.Geometry;

namespace QuaveNex.OSM.Models.OsmPolyline
{
    public class TransitOsm : IOsmPolyline
    {
        public Polyline Centerline { get; init; }
        public double? Width { get; init; }
        public string Type { get; init; }
        public string SubType { get; init; }
        public long? Id { get; init; }
        public Color Color { get; init; }

        public static IOsmPolyline? FromOsmWay(Way way, List<Node> allNodes, List<string>? typeFilter = null)
        {
            if (way.Tags == null)
            {
                return null;
            }
            string type = string.Empty;
            Color color = default;

            // Table order sets priority: a way tagged with two listed keys takes the earlier one.
            foreach (var pair in Keys.TransitKeys)
            {
                if (way.Tags.ContainsKey(pair.tagKey))
                {
                    type = pair.tagKey;
                    color = pair.color;
                    if (pair.tagKey == "highway")
                    {
                        // The lookup compares against the tag's value, for example "residential".
                        // A value not listed makes Find yield a default tuple and the way is dropped.
                        color = Keys.RoadTypesAndColors.Find((x) => x.tagValue == way.Tags[type]).color;
                    }
                    break;
                }
            }
            // A listed key whose color is default is dropped, just like an unmatched way.
            if (type == string.Empty || type == null || color == default)
            {
                return null;
            }

            // Type is known to be a key on the way here, so the indexer cannot miss.
            var subtype = way.Tags[type];

            var centerline = BH.Engine.Geometry.Create.Polyline(way.ToBHoMPoints(allNodes));

            // Example: if highway and residential are listed, highway=residential with width=6
            // gives Type highway, SubType residential and Width 6. A width that does not parse
            // leaves Width null.
            if (way.Tags.TryGetValue("width", out var widthString) && double.TryParse(widthString, out var widthValue))
            {

                return new TransitOsm()
                {
                    Id = way.Id,
                    Width = widthValue,
                    Centerline = centerline,
                    Type = type,
                    SubType = subtype,
                    Color = color,
                };
            }
            else
            {
                return new TransitOsm()
                {
                    Id = way.Id,
                    Centerline = centerline,
                    Type = type,
                    SubType = subtype,
                    Color = color,
                };
            }
        }
    }
}
