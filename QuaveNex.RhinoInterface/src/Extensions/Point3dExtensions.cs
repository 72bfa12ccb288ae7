/*
 * Averages points componentwise, for example (0,0,0) and (2,4,6) give (1,2,3). Empty input gives
 * NaN components from 0/0.
 */
namespace QuaveNex.RhinoInterface.Extensions
{
    public static class Point3dExtensions
    {
        public static Rhino.Geometry.Point3d AveragePoint(this IEnumerable<Rhino.Geometry.Point3d> points)
        {
            var sumPt = new Rhino.Geometry.Point3d();
            foreach (var point in points)
            {
                sumPt.X += point.X;
                sumPt.Y += point.Y;
                sumPt.Z += point.Z;
            }
            // Count() is called per component, which enumerates the sequence again each time.
            sumPt.X /= points.Count();
            sumPt.Y /= points.Count();
            sumPt.Z /= points.Count();
            return sumPt;
        }
    }
}
