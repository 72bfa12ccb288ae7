/*
 * Converts and measures poly-curves: polygon conversion when every piece is a line, a minimum
 * bounding rectangle found by rotation search, an end-to-start continuity check, and offsets.
 * OffsetSafe picks a separate path for a single straight piece or a single polygon.
 * OffsetBothSides offsets both ways through it and joins the results into a band outline.
 */
using AIQ.Primitives.Extensions;
using QuaveNex.BHoM.Geometry.Models;
using BH.Engine.Geometry;
using BH.oM.Geometry;

namespace QuaveNex.BHoM.Geometry.Extensions;

public static class PolyCurveExtensions
{
    public static Polygon? ToPolygon(this PolyCurve polycurve)
    {
        var curves = BH.Engine.Geometry.Query.Curves(polycurve);

        // A lone polygon is returned as it is. Any piece that is not a line gives null, since only
        // straight segments map to polygon edges.
        if (curves.Count == 1 && curves[0] is Polygon polygon)
        {
            return polygon;
        }

        if (!curves.All(x => x is Line))
        {
            return null;
        }

        var points = polycurve.ControlPoints();
        
        return BH.Engine.Geometry.Create.Polygon(points);
    }

    public static PolyCurve ToPolyCurve(this ICurve curve)
    {
        return BH.Engine.Geometry.Create.PolyCurve(new[] { curve });
    }   
    
    public static Rectangle GetMinimumBoundingBox(this ICurve curve)
    {
        // Because the starting area is MaxValue, the first angle always replaces it.
        var minBox = new MinBox(double.MaxValue, 0, new BoundingBox());
        // The search tries whole degrees from 0 to 359 about the Z axis through the origin, so the
        // result is only as good as one-degree steps. The strict comparison keeps the earliest
        // angle when areas tie.
        for (var angle = 0d; angle < 360d; angle++)
        {
            var rotatedCurve = curve.IRotate(Point.Origin, Vector.ZAxis, angle.DegreesToRadians());
            var box = rotatedCurve.IBounds();
            var area = (box.Max.X - box.Min.X) * (box.Max.Y - box.Min.Y);

            if (minBox.Area > area)
            {
                minBox = new MinBox(area, angle, box);
            }
        }

        var rect = new Rectangle(minBox.Bounds.Min, minBox.Bounds.Max);
        // The axis-aligned box found in rotated space is turned back by the negated angle so it
        // fits the original curve.
        return rect.Rotate(Point.Origin, Vector.ZAxis, -minBox.Rotation.DegreesToRadians());
    }

    public static bool ValidateContinuity(this PolyCurve curve)
    {
        // Polygon pieces are skipped in the end-to-start chain check. With fewer than two
        // remaining pieces the loop never runs and the method returns true.
        var subparts = curve.Curves
            .Where(s => s is not Polygon)
            .ToList();

        for (var i = 0; i < subparts.Count - 1; i++)
        {
            var end = subparts[i].IEndPoint();
            var start = subparts[i + 1].IStartPoint();

            if (!end.IsEqual(start))
            {
                return false;
            }
        }

        return true;
    }

    public static PolyCurve OffsetSafe(this PolyCurve curve, double distance, Vector normal)
    {
        // A single straight piece is rebuilt as a plain Line from its end points before
        // offsetting. This branch is tested before the polygon branch.
        if (curve.Curves.Count == 1 && curve.Curves[0].IIsLinear())
        {
            var segment = curve.Curves[0];
            var line = BH.Engine.Geometry.Create.Line(segment.IStartPoint(), segment.IEndPoint());
            return BH.Engine.Geometry.Create.PolyCurve(new[] { BH.Engine.Geometry.Modify.Offset(line, distance, normal) });
        }
        
        if (curve.Curves.Count == 1 && curve.Curves[0] is Polygon polygon)
        {
            return BH.Engine.Geometry.Create.PolyCurve(new[] { BH.Engine.Geometry.Modify.IOffset(polygon, distance, normal) });
        }
        
        return curve.Offset(distance, normal);
    }

    /// <summary>
    /// The order is on the base/external polycurve
    /// Then it adds the border transition line
    /// Then adds the offset polycurve out of the base
    /// And finisher adding again a line to close the shape if is not closed
    /// For an open curve the result list holds only 1 element
    /// </summary>
    public static List<PolyCurve> OffsetBothSides(this PolyCurve curve, double distance, Vector normal)
    {
        var outOffset = curve.OffsetSafe(distance, normal);
        var inOffset = curve.OffsetSafe(distance * -1, normal);
        // Flipping reverses the inner offset, so it runs from the outer end back toward the outer
        // start.
        var flippedIn = inOffset?.Flip();
        
        if(curve.IsClosed())
        {
            return new List<PolyCurve> { outOffset, flippedIn };                    
        }

        // The joins link the outer end to the inner start, and the inner end back to the outer
        // start, so outer, join, inner, join form one loop.
        var endJoin = BH.Engine.Geometry.Create.Line(outOffset.EndPoint(), flippedIn.StartPoint());
        var startJoin = BH.Engine.Geometry.Create.Line(flippedIn.EndPoint(), outOffset.StartPoint());
                
        var result = new PolyCurve();
        result.Curves.AddRange(outOffset.Curves);
        result.Curves.Add(endJoin);
        result.Curves.AddRange(flippedIn.Curves);
        result.Curves.Add(startJoin);
        
        return new List<PolyCurve> { result };
    }

    /// <summary>
    /// Holds the best rotation candidate: its box area, its angle in degrees and its bounds in
    /// rotated space.
    /// </summary>
    private sealed record MinBox(double Area, double Rotation, BoundingBox Bounds);
}
