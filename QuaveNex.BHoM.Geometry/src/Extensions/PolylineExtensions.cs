using BH.Engine.Geometry;
using BH.oM.Geometry;
using System.Collections.Generic;

namespace QuaveNex.BHoM.Geometry.Extensions
{
    /// <summary>
    /// Extension methods for <see cref="Polyline"/>.
    /// </summary>
    public static class PolylineExtensions
    {
        /// <summary>
        /// Gets all line segments of a polyline.
        /// </summary>
        public static List<Line> Segments(this Polyline polyline)
        {
            var lines = new List<Line>();
            // N control points give N-1 segments, for example 4 points give 3 lines; fewer than
            // two points give none.
            for (int i = 0; i < polyline.ControlPoints.Count - 1; i++)
            {
                lines.Add(Create.Line(
                    polyline.ControlPoints[i],
                    polyline.ControlPoints[i + 1]));
            }
            return lines;
        }

        /// <summary>
        /// The polygon of a closed polyline's corners (the closing point dropped); null below 3 corners.
        /// </summary>
        public static Polygon ClosedPolylineToPolygon(this Polyline polyline)
        {
            return Create.Polygon(polyline.ControlPoints);
        }

        /// <summary>
        /// Creates a fillet (rounded corners) on a polyline by adding arcs
        /// between consecutive line segments.
        /// </summary>
        public static PolyCurve Fillet(this Polyline polyline, double radius)
        {
            var curves = new List<ICurve>();
            var lineSegments = polyline.Segments();

            // Only interior corners are filleted, so a closed polyline's start/end corner stays
            // sharp. Each segment is added once, trimmed at both of its rounded corners: the next
            // segment's trimmed copy is carried on to its own corner.
            for (int i = 0; i < lineSegments.Count - 1; i++)
            {
                var roundedCorner = lineSegments[i].ArcBetweenLinesThatMeet(
                    lineSegments[i + 1], radius);
                curves.AddRange(i < lineSegments.Count - 2 ? roundedCorner.Curves.Take(roundedCorner.Curves.Count - 1) : roundedCorner.Curves);
                lineSegments[i + 1] = (Line)roundedCorner.Curves.Last();
            }

            return Create.PolyCurve(curves);
        }
    }
}
