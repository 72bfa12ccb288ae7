/*
 * Adds Mid, the arc's point at parameter 0.5.
 */
using BH.oM.Geometry;

public static class ArcExtensions
{
    public static Point Mid(this Arc arc)
    {
        return arc.PointAtParameter(0.5);
    }
}
