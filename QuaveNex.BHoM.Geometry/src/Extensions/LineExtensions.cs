/*
 * Line helpers built on the BHoM geometry engine: finding collinear overlaps, placing points at a
 * fixed spacing, midpoints, and rounding the corner where one line ends and the next begins.
 * OverlapsOfMinimumSize and the list form of Overlaps both rely on the single-line Overlaps.
 */
using BH.Engine.Geometry;
using BH.oM.Geometry;

using AIQ.Primitives.Extensions;
using static AIQ.Primitives.Extensions.DoubleExtensions;
using BH.oM.Base;

namespace QuaveNex.BHoM.Geometry.Extensions
{
    public static class LineExtensions
    {
        public static bool OverlapsOfMinimumSize(this Line line, IEnumerable<Line> lines, double minimumOverlap)
        {
            foreach (Line other in lines)
            {
                Line? overlap = line.Overlaps(other);
                // Stops at the first overlap that is long enough; a length within 1e-05 of the
                // minimum also counts.
                if (overlap != null && Query.Length(overlap).GreaterThanORAlmostEquals(minimumOverlap, 1e-05))
                {
                    return true;
                }
            }
            return false;
        }

        public static List<Line> Overlaps(this Line line, IEnumerable<Line> lines)
        {
            return lines.Select(x => line.Overlaps(x)).Where(x => x != null).ToList();
        }

        public static Line Overlaps(this Line line, Line otherLine)
        {
            //Get Intersecting Points
            List<Point> intersections = Query.LineIntersections(line, otherLine, false);

            //Filter Intersecting Points to get overlapping lines    
            Line overlapLine = null;
            // Only exactly two intersection points are read as the ends of a shared segment; any
            // other count, such as a single crossing point, gives null.
            if (intersections.Count == 2)
            {
                // Two coincident points mean the lines only touch at one spot, so no overlap line
                // is made.
                if (!Query.Distance(intersections[0], intersections[1]).AlmostZero(1e-05))
                {
                    overlapLine = Create.Line(intersections[0], intersections[1]);
                }

            }
            return overlapLine;
        }

        public static List<Point> DivideByDimension(this Line line, double size, bool includeEnds = false)
        {
            double length = Query.Length(line);
            List<Point> points = new List<Point>();
            if (includeEnds)
            {
                points.Add(line.Start);
                points.Add(line.End);
            }
            // A size of zero or less would never let the loop finish, and a size of at least the
            // length leaves no inner point, so only the optional ends are returned.
            if (size.GreaterThanORAlmostEquals(length, 1e-05) || size.LessThanORAlmostEquals(0, 1e-05))
            {
                return points;
            }
            // Adds points at size, 2·size, ... while they stay below the length: length 10 and
            // size 3 give 3, 6, 9, while size 5 gives only 5. Requested ends come first in the
            // list.
            for (double dimension = size; !dimension.GreaterThanORAlmostEquals(length, 1e-05); dimension += size)
            {
                points.Add(Query.PointAtLength(line, dimension));
            }

            return points;
        }

        public static Point Mid(this Line line)
        {
            return (line.Start + line.End) / 2;
        }

        public static PolyCurve ArcBetweenLinesThatMeet(this Line a, Line b, double radius, double tolerance = Tolerance.Angle)
        {
            double angleBetween = Query.SignedAngle(a, b, BH.oM.Geometry.Vector.ZAxis);
            // A 90° turn with radius 1 trims tan(45°)·1 = 1 from each line, and the arc centre
            // lies 1/cos(45°) ≈ 1.414 from the corner.
            double distanceFromCorner = Math.Abs(Math.Tan(angleBetween / 2) * radius);
            double distanceToCenter = radius / Math.Cos(angleBetween / 2);
            // If either line is shorter than the trim, or a does not end within tolerance of b's
            // start, both lines are returned unrounded.
            if (a.Length() < distanceFromCorner || b.Length() < distanceFromCorner || a.End.Distance(b.Start) > tolerance)
            {
                return Create.PolyCurve(new List<Line>() { a, b });
            }
            else
            {
                // The reversed incoming direction plus the outgoing direction points into the
                // corner, toward the arc centre.
                Vector bisector = (a.Direction().Reverse() + b.Direction()).Unitized();
                // Steps out to the centre and back by the radius, which gives the arc point
                // nearest the corner (about 0.414 out in the 90° example).
                Point arcMid = a.End + (bisector * distanceToCenter) + (bisector.Reverse() * radius);
                // Shortens a at its end and b at its start, so that both meet the arc's ends.
                Line aShort = a.Extend(0, -distanceFromCorner);
                Line bShort = b.Extend(-distanceFromCorner, 0);
                Arc arc = Create.Arc(aShort.End, arcMid, bShort.Start);
                return new PolyCurve { Curves = { aShort, arc, bShort } };
            }
        }
    }
}
