/*
 * Computes the centroid of a sequence of points by summing their coordinates and dividing by the
 * count.
 */
using Rhino.Geometry;

namespace QuaveNex.UI.Extensions
{
    public static class Point3dExtensions
    {
        public static Point3d AveragePoint(this IEnumerable<Point3d> points)
        {
            var averagePoint = new Point3d();

            foreach (var point in points)
            {
                averagePoint.X += point.X;
                averagePoint.Y += point.Y;
                averagePoint.Z += point.Z;
            }

            // The sequence is enumerated a second time here. For an empty sequence each coordinate
            // is 0 divided by 0, which gives NaN.
            var count = points.Count();
            averagePoint.X /= count;
            averagePoint.Y /= count;
            averagePoint.Z /= count;

            return averagePoint;
        }
    }
}
