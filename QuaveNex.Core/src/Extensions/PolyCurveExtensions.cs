using BH.Engine.Geometry;
using BH.oM.Geometry;
using System.Collections.Generic;
using System.Linq;

namespace QuaveNex.Core.Extensions
{
    /// <summary>
    /// Extension methods for <see cref="PolyCurve"/>.
    /// </summary>
    public static class PolyCurveExtensions
    {
        /// <summary>
        /// Checks whether consecutive curves in a polycurve are properly connected.
        /// </summary>
        public static bool ValidateContinuity(this PolyCurve curve)
        {
            // Polygon members are left out of the check, so a polygon segment never breaks
            // continuity.
            var filtered = curve.Curves.Where(s => s is not Polygon).ToList();
            // With zero or one remaining curve the loop never runs and the curve counts as
            // continuous.
            for (int i = 0; i < filtered.Count - 1; i++)
            {
                var curr = filtered[i].IEndPoint();
                var next = filtered[i + 1].IStartPoint();
                if (!curr.IsEqual(next))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Offsets a polycurve, with special handling for single lines and polygons.
        /// </summary>
        public static PolyCurve OffsetSafe(
            this PolyCurve curve, double distance, Vector normal)
        {
            // A single linear segment is rebuilt as a plain line before offsetting, so the result
            // is a one-line polycurve.
            if (curve.Curves.Count == 1 && curve.Curves[0].IIsLinear())
            {
                var c = curve.Curves[0];
                return Create.PolyCurve(
                    Modify.Offset(Create.Line(c.IStartPoint(), c.IEndPoint()),
                        distance, normal, false).ObjectToList());
            }
            // A lone polygon is offset on its own and wrapped back into a polycurve.
            if (curve.Curves.Count == 1 && curve.Curves[0] is Polygon)
            {
                return Create.PolyCurve(
                    (curve.Curves[0] as Polygon).IOffset(distance, normal, false).ObjectToList()
                );
            }
            return curve.Offset(distance, normal, false);
        }

        /// <summary>
        /// Offsets a polycurve on both sides, creating two parallel curves
        /// and joining their ends if the curve is not closed.
        /// </summary>
        public static List<PolyCurve> OffsetBothSides(
            this PolyCurve curve, double distance, Vector normal)
        {
            var side1 = curve.OffsetSafe(distance, normal);
            // The opposite side is flipped so that both sides, joined end to start, run as one
            // loop.
            var side2 = curve.OffsetSafe(-distance, normal)?.Flip();

            // Closed curves yield two separate offsets with no connecting lines.
            if (curve.IsClosed())
                return new List<PolyCurve> { side1, side2 };

            // The two joins close the outline: end of side 1 to start of side 2, then end of side
            // 2 back to start of side 1.
            var line1 = Create.Line(side1.EndPoint(), side2.StartPoint());
            var line2 = Create.Line(side2.EndPoint(), side1.StartPoint());

            var combined = new PolyCurve();
            combined.Curves.AddRange(side1.Curves);
            combined.Curves.Add(line1);
            combined.Curves.AddRange(side2.Curves);
            combined.Curves.Add(line2);

            return combined.ObjectToList();
        }

        /// <summary>
        /// Checks if a curve contains any of the specified points.
        /// </summary>
        public static bool IsContainingAny(
            this PolyCurve curve, List<Point> points,
            bool acceptOnEdge = true, double tolerance = 1e-6)
        {
            foreach (var p in points)
            {
                // Points are tested one at a time so the loop stops at the first contained point;
                // an empty list gives false.
                if (curve.IsContaining(p.ObjectToList(), acceptOnEdge, tolerance))
                    return true;
            }
            return false;
        }
    }
}
