using AIQ.Primitives.Extensions;
using QuaveNex.BHoM.Geometry.Extensions;
using BH.Engine.Geometry;
using BH.oM.Geometry;

namespace QuaveNex.BHoM.Geometry.Models;

/// <summary>
/// Polygon whose Min and Max are the first and third corners.
/// </summary>
public class Rectangle : Polygon
{
    public Point Min { get; }
    public Point Max { get; }

    public Rectangle(Point a, Point b, Point c, Point d) :
        base(new List<Point>() { a, b, c, d })
    {
        // For rotated or arbitrary corners, Min and Max are only opposite corners, not coordinate
        // minima.
        Min = a;
        Max = c;
    }

    /// <summary>
    /// Corners run anticlockwise from min, and z is forced to 0.
    /// </summary>
    public Rectangle(Point min, Point max) :
        this(
            BH.Engine.Geometry.Create.Point(min.X, min.Y, 0),
            BH.Engine.Geometry.Create.Point(max.X, min.Y, 0),
            BH.Engine.Geometry.Create.Point(max.X, max.Y, 0),
            BH.Engine.Geometry.Create.Point(min.X, max.Y, 0)
        )
    {
    }

    /// <summary>
    /// Centred on the origin. For example, 4 by 2 spans from (-2,-1) to (2,1).
    /// </summary>
    public Rectangle(double width, double height) :
        this(
            BH.Engine.Geometry.Create.Point(-width / 2d, -height / 2d, 0),
            BH.Engine.Geometry.Create.Point(width / 2d, height / 2d, 0)
        )
    {
    }

    /// <summary>
    /// Uses the Min and Max coordinates, so it is only correct while the sides stay axis-aligned.
    /// </summary>
    public double AreaAbs()
    {
        return Math.Abs((this.Max.X - this.Min.X) * (this.Max.Y - this.Min.Y));
    }

    /// <summary>
    /// Returns every side that matches the longest length: two for a rectangle, four for a square.
    /// </summary>
    public List<Line> GetLargeSegments()
    {
        var parts = BH.Engine.Geometry.Query.ISubParts(this).OrderByDescending(x => x.ILength()).ToList();
        var longestLength = parts[0].ILength();

        return parts.Where(part => part.ILength().AlmostEquals(longestLength)).Cast<Line>().ToList();
    }

    public Rectangle Rotate(Point point, Vector axis, double rad)
    {
        var controlPoints = this.IRotate(point, axis, rad).IControlPoints();

        return new Rectangle(controlPoints[0], controlPoints[1], controlPoints[2], controlPoints[3]);
    }

    public Line LongestSegment()
    {
        return this.ISubParts().MaxBy(x => x.ILength()) as Line;
    }

    public Line ShortestSegment()
    {
        return this.ISubParts().MinBy(x => x.ILength()) as Line;
    }

    public List<Line> Contour(int count, bool cutAlongLength = true)
    {
        var longestSegment = this.LongestSegment();
        // Takes the side that starts where the longest one ends and scales its direction to the
        // short side's length. This gives the cross-line vector.
        var dirVector = this.ISubParts().Cast<Line>().ToList().Find(x => x.Start.AlmostEquals(longestSegment.End))
            .Direction().Unitized() * this.ShortestSegment().Length();
        var startLine = BH.Engine.Geometry.Create.Line(longestSegment.Start,
            BH.Engine.Geometry.Modify.Translate(longestSegment.Start, dirVector));

        // With one line there is no spacing. Keeping this check first also avoids dividing by zero
        // at count - 1.
        if (count == 1)
        {
            return new List<Line>(1) { startLine };
        }

        // Lines are spread from the start to the end of the longest side. For example, length 10
        // with count 3 gives offsets 0, 5 and 10.
        var increment = longestSegment.Direction().Unitized() * (longestSegment.Length() / (count - 1));

        var lines = new List<Line>();

        for (var i = 0; i < count; i++)
        {
            lines.Add(BH.Engine.Geometry.Modify.Translate(startLine, increment * i));
        }

        return lines;
    }

    public Rectangle Moved(double x = 0, double y = 0, double z = 0)
    {
        return Moved(BH.Engine.Geometry.Create.Vector(x, y, z));
    }

    public Rectangle Moved(Vector mover)
    {
        // Rebuilds the rectangle from Min and Max only, so a rotated rectangle becomes
        // axis-aligned.
        return new Rectangle(BH.Engine.Geometry.Modify.Translate(Min, mover), BH.Engine.Geometry.Modify.Translate(Max, mover));
    }
}
