/*
 * Contract for line-shaped OSM features: a centerline, a type string and a static factory that
 * takes an optional list of type strings.
 */
using BH.oM.Geometry;
using OsmSharp;
using QuaveNex.OSM.Models.OsmPolygon;

namespace QuaveNex.OSM.Models.OsmPolyline
{
    public interface IOsmPolyline : IOsmObject
    {
        public Polyline Centerline { get; init; }
        public string Type { get; init; }
        public long? Id { get; init; }

        public abstract static IOsmPolyline? FromOsmWay(Way way, List<Node> allNodes, List<string>? typeFilter = null);
    }
}
