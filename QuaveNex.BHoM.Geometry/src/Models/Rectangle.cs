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
        // Cutting along the length spreads the lines along the longest side; otherwise along the
        // shortest side, so each line then runs the full length.
        var alongSegment = cutAlongLength ? this.LongestSegment() : this.ShortestSegment();
        // Takes the side that starts where that one ends and scales its direction to the other
        // side's length. This gives the cross-line vector.
        var dirVector = this.ISubParts().Cast<Line>().ToList().Find(x => x.Start.AlmostEquals(alongSegment.End))
            .Direction().Unitized() * (cutAlongLength ? this.ShortestSegment() : this.LongestSegment()).Length();
        var startLine = BH.Engine.Geometry.Create.Line(alongSegment.Start,
            BH.Engine.Geometry.Modify.Translate(alongSegment.Start, dirVector));

        // With one line there is no spacing. Keeping this check first also avoids dividing by zero
        // at count - 1.
        if (count == 1)
        {
            return new List<Line>(1) { startLine };
        }

        // Lines are spread from the start to the end of that side. For example, length 10 with
        // count 3 gives offsets 0, 5 and 10.
        var increment = alongSegment.Direction().Unitized() * (alongSegment.Length() / (count - 1));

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
        // Every corner is moved, so a rotated rectangle keeps its shape.
        var corners = this.Vertices.Select(x => BH.Engine.Geometry.Modify.Translate(x, mover)).ToList();
        return new Rectangle(corners[0], corners[1], corners[2], corners[3]);
    }
}
