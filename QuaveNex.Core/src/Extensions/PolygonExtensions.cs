using BH.Engine.Geometry;
using BH.oM.Geometry;
using System.Linq;

namespace QuaveNex.Core.Extensions
{
    /// <summary>
    /// Extension methods for <see cref="Polygon"/>.
    /// </summary>
    public static class PolygonExtensions
    {
        /// <summary>
        /// Converts a polygon to a closed polyline by appending the first vertex.
        /// </summary>
        public static Polyline ToClosedPolyline(this Polygon polygon)
        {
            // The first vertex is added again at the end so the polyline explicitly closes; an
            // empty polygon fails here.
            var points = polygon.Vertices.ToList();
            points.Add(polygon.Vertices[0]);
            return Create.Polyline(points);
        }
    }
}
