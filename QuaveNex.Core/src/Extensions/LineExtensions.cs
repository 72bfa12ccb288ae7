using BH.oM.Geometry;

namespace QuaveNex.Core.Extensions;

public static class LineExtensions
{
    /// <summary>
    /// Returns a polycurve consisting of this line followed by an arc to <paramref name="b"/>, following the radius given
    ///
    /// <para>Checks if the lines have an end-otherline-start intersection within the set tolerance</para>
    /// </summary>
    public static PolyCurve ArcBetweenLinesThatMeet(this Line a, Line b, double radius,
        double tolerance = Tolerance.Distance)
    {
        // The angle is signed about the Z axis, so the fillet assumes lines in the XY plane.
        var openingAngle = Engine.Geometry.Query.SignedAngle(a, b, Vector.ZAxis);

        // Need to calculate where start and end of fillet arc should be
        var pullBack = Math.Abs(Math.Tan(openingAngle / 2) * radius);
        // Distance from the corner to the arc centre along the bisector, e.g. about 2.83 for a 90
        // degree turn with radius 2.
        var extraMid = radius / Math.Cos(openingAngle / 2);

        // If either line is shorter than the pullback or the lines do not meet end to start, the
        // two lines are returned unfilleted.
        if (Engine.Geometry.Query.Length(a) < pullBack 
            || Engine.Geometry.Query.Length(b) < pullBack
            || Engine.Geometry.Query.Distance(a.End, b.Start) > tolerance)
        {
            return Engine.Geometry.Create.PolyCurve(new List<Line> { a, b });
        }

        // Make line bisecting line segments
        var midVec = Engine.Geometry.Modify.Normalise(Engine.Geometry.Modify.Reverse(Engine.Geometry.Query.Direction(a)) + Engine.Geometry.Query.Direction(b));

        // The arc midpoint lies on the bisector, one radius back from the arc centre toward the
        // corner.
        var mid = a.End + midVec * extraMid + Engine.Geometry.Modify.Reverse(midVec) * radius;

        var line1 = Engine.Geometry.Modify.Extend(a, 0, -pullBack);
        var line2 = Engine.Geometry.Modify.Extend(b, -pullBack);
        var output = Engine.Geometry.Create.Arc(line1.End, mid, line2.Start);

        return new PolyCurve { Curves = { line1, output, line2 } };
    }
}
