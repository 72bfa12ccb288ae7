/*
 * Computes planar point results: a convex hull by a monotone-chain scan of points flattened to Z =
 * 0, a translation matrix from a point, per-axis tolerant equality, ordering by projection onto a
 * line, and a 2D colinearity test. The hull and the colinearity test both rely on the sign of the
 * cross product of two edge vectors.
 */
using System.Linq;
using AIQ.Primitives;
using AIQ.Primitives.Extensions;
using BH.oM.Geometry;

namespace QuaveNex.BHoM.Geometry.Extensions;

public static class PointExtensions
{
    public static Polygon? ConvexHullFromPoints(this IEnumerable<Point> points)
    {
        if (!points.Any())
        {
            return null;
        }

        // Sorting by X then Y puts the leftmost point first and the rightmost last, which is where
        // the lower and upper chains meet.
        var sortedPoints = points
            .Select(p => BH.Engine.Geometry.Create.Point(p.X, p.Y, 0))    // flatten on X-Y plane
            .OrderBy(p => p.X)
            .ThenBy(p => p.Y)
            .ToArray();

        var hull = new List<Point>();

        // A positive cross product of ab and ac means c lies left of ab. The test is strict, so
        // for (0,0),(1,0),(2,0) the product is 0 and the middle point is popped.
        Func<Point, Point, Point, bool> isLeftTurn = (a, b, c) =>
            (b.X - a.X) * (c.Y - a.Y) > (b.Y - a.Y) * (c.X - a.X);

        // Lower hull
        foreach (var point in sortedPoints)
        {
            while (hull.Count >= 2 && !isLeftTurn(hull[^2], hull[^1], point))
            {
                hull.RemoveAt(hull.Count - 1);
            }

            hull.Add(point);
        }

        // Upper hull
        var lowerHullCount = hull.Count + 1;
        // The upper pass walks from right to left, and lowerHullCount stops it from popping into
        // the finished lower chain.
        for (int i = sortedPoints.Length - 1; i >= 0; i--)
        {
            var point = sortedPoints[i];
            while (hull.Count >= lowerHullCount && !isLeftTurn(hull[^2], hull[^1], point))
            {
                hull.RemoveAt(hull.Count - 1);
            }

            hull.Add(point);
        }

        // The upper pass ends on the first sorted point, which already starts the hull, so the
        // repeat is dropped.
        hull.RemoveAt(hull.Count - 1);

        return BH.Engine.Geometry.Create.Polygon(hull);
    }

    public static TransformMatrix ToTransform(this Point point)
    {
        var mat = new double[4, 4];

        mat[0, 0] = 1;
        mat[1, 1] = 1;
        mat[2, 2] = 1;
        mat[3, 3] = 1;
        // The last column holds the translation, so point (2,3,4) moves the origin to (2,3,4).
        mat[0, 3] = point.X;
        mat[1, 3] = point.Y;
        mat[2, 3] = point.Z;

        return new TransformMatrix
        {
            Matrix = mat
        };
    }

    /// <summary>
    /// Each axis is compared on its own, which is a box test rather than a Euclidean distance test.
    /// </summary>
    public static bool AlmostEquals(this Point point, Point other, double tolerance = BH.oM.Geometry.Tolerance.Distance)
    {
        return point.X.AlmostEquals(other.X, tolerance)
            && point.Y.AlmostEquals(other.Y, tolerance)
            && point.Z.AlmostEquals(other.Z, tolerance);
    }

    public static IEnumerable<Point> OrderAlong(this IEnumerable<Point> points, Line line)
    {
        // Points are sorted by the line parameter of their projection, so points off the line
        // order by their foot point. The sort runs lazily when enumerated.
        return points.OrderBy(point =>
        {
            var projected = BH.Engine.Geometry.Modify.Project(point, line);
            return BH.Engine.Geometry.Query.ParameterAtPoint(line, projected);
        });
    }

    public static Vector ToVector(this Point point)
    {
        return BH.Engine.Geometry.Create.Vector(point.X, point.Y, point.Z);
    }

    public static bool AreColinear2D(this IEnumerable<Point> points)
    {
        var pointsList = points.ToList();

        if (pointsList.Count < 3)
        {
            return true;
        }

        for (var i = 0; i < pointsList.Count - 2; i++)
        {
            var p1 = pointsList[i];
            var p2 = pointsList[i + 1];
            var p3 = pointsList[i + 2];

            // This compares the cross product of p1p2 and p1p3 with Z ignored and an absolute
            // tolerance of 1E-5. For (0,0),(1,1),(2,2), both sides equal 2.
            if (!((p2.X - p1.X) * (p3.Y - p1.Y)).AlmostEquals((p2.Y - p1.Y) * (p3.X - p1.X), 1E-5))
            {
                return false;
            }
        }

        return true;
    }
}
