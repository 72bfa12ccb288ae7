/*
 * Builds a BuildingOsm from a way tagged building. Its footprint comes from the way's projected
 * nodes, and optional height and level counts come from tags.
 */
using OsmSharp;
using System.Drawing;
using QuaveNex.OSM.Extensions;
using BH.Engine.Geometry;
using BH.oM.Geometry;

namespace QuaveNex.OSM.Models.OsmPolygon
{
    public class BuildingOsm : IOsmPolygon
    {
        public Polygon Boundary { get; init; }
        public string Key { get; init; }
        public string Type { get; init; }
        public double? Height { get; init; }
        public int? Levels { get; init; }
        public long? Id { get; init; }
        public Color Color { get; init; }

        public static IOsmPolygon? FromOsmWay(Way way, List<Node> allNodes)
        {
            string result = string.Empty;
            // Null tags make the lifted negation null, which ?? turns into true, so ways with no
            // tags or no building key are rejected.
            if (!way.Tags?.TryGetValue("building", out result) ?? true)
            {
                return null;
            }

            // The first superseding tag found, in list order, replaces the building value in Key,
            // and later entries are ignored.
            foreach (var item in Keys.SupercedingBuildingUseTags)
            {
                string value = "";
                if (way.Tags?.TryGetValue(item, out value) ?? false)
                {
                    result = value;
                    break;
                }
            }

            var boundary = BH.Engine.Geometry.Create.Polygon(way.ToBHoMPoints(allNodes));

            double? height = default;
            // Tags are known to be non-null here. A value that does not parse as a number, such as
            // text with a unit, leaves Height null.
            if (way.Tags.TryGetValue("height", out var heightString) && double.TryParse(heightString, out var doubleValue))
            {
                height = doubleValue;
            }

            int? levels = default;
            if (way.Tags.TryGetValue("building:levels", out var levelsString) && int.TryParse(levelsString, out var intValue))
            {
                levels = intValue;
            }

            return new BuildingOsm()
            {
                Id = way.Id,
                Boundary = boundary,
                Key = result,
                Height = height,
                Levels = levels,
                Color = Colors.Building,
            };
        }
    }
}
