/*
 * Contract for closed-outline OSM features: a boundary polygon, a type string and a static
 * factory.
 */
using BH.oM.Geometry;
using OsmSharp;

namespace QuaveNex.OSM.Models.OsmPolygon
{
    public interface IOsmPolygon : IOsmObject
    {
        public Polygon Boundary { get; init; }
        public string Type { get; init; }

        public static abstract IOsmPolygon? FromOsmWay(Way way, List<Node> allNodes);

    }
}
