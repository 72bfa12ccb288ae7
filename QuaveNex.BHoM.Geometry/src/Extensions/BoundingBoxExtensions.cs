/*
 * Derives corner points and parametric sample points from bounding boxes. PointAt maps each 0–1
 * parameter onto one axis through Remap from DomainExtensions, so a flat axis collapses to its
 * Min.
 */
using BH.oM.Data.Collections;
using BH.oM.Geometry;

namespace QuaveNex.BHoM.Geometry.Extensions;

public static class BoundingBoxExtensions
{
    /// <summary>
    /// Corners sit at z = 0 and run min, +X, max, +Y, which is anticlockwise seen from above when
    /// Min lies below Max.
    /// </summary>
    public static List<Point> FourPoints(this BoundingBox boundingBox)
    {
        var min = boundingBox.Min;
        var max = boundingBox.Max;

        var a = BH.Engine.Geometry.Create.Point(min.X, min.Y, 0);
        var b = BH.Engine.Geometry.Create.Point(max.X, min.Y, 0);
        var c = BH.Engine.Geometry.Create.Point(max.X, max.Y, 0);
        var d = BH.Engine.Geometry.Create.Point(min.X, max.Y, 0);

        return new List<Point>() { a, b, c, d };
    }

    public static Point PointAt(this BoundingBox box, double u, double v, double w)
    {
        var xDomain = new Domain(box.Min.X, box.Max.X);
        var yDomain = new Domain(box.Min.Y, box.Max.Y);
        var zDomain = new Domain(box.Min.Z, box.Max.Z);
        var unitDomain = new Domain(0, 1);

        // Example: u = 0.25 on an X range from 2 to 6 gives 3; a u outside 0–1 extrapolates past
        // the box.
        var x = unitDomain.Remap(u, xDomain);
        var y = unitDomain.Remap(v, yDomain);
        var z = unitDomain.Remap(w, zDomain);

        return BH.Engine.Geometry.Create.Point(x, y, z);
    }
    
    public static Domain XDomain(this BoundingBox box)
    {
        return new Domain(box.Min.X, box.Max.X);
    }

    public static Domain YDomain(this BoundingBox box)
    {
        return new Domain(box.Min.Y, box.Max.Y);
    }

    public static Domain ZDomain(this BoundingBox box)
    {
        return new Domain(box.Min.Z, box.Max.Z);
    }
}
