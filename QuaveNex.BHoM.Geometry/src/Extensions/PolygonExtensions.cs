/*
 * Treats polygons as ordered vertex loops, where segment i runs from vertex i to vertex i+1:
 * internal angles, segment queries, transforms, vertex insertion, and moving one edge with
 * TryOffsetSegment. TryOffsetSegment takes its direction from GetOutwardPerpendicularAtSegment and
 * uses AreColinear2D to decide whether to keep the old end vertices. It then cleans the result
 * with RemovedColinear and rejects self-intersecting shapes.
 */
using AIQ.Primitives.Extensions;
using QuaveNex.BHoM.Geometry.Comparers;
using BH.Engine.Geometry;
using BH.oM.Geometry;

namespace QuaveNex.BHoM.Geometry.Extensions;

public static class PolygonExtensions
{
    public static List<double> GetPolygonInternalAngles(this Polygon polygon)
    {
        var lines = polygon.SubParts().ToList();
        var signedAngles = new List<double>();

        for (var i = 0; i < lines.Count; i++)
        {
            var v0 = lines[i].Direction();
            var v1 = lines[(i + 1) % lines.Count].Direction();
            // Each angle is 180 minus the signed turn from one edge to the next about Z. A
            // counter-clockwise square turns +90 each time, which gives angles of 90.
            var angle = v0.SignedAngle(v1, Vector.ZAxis).RadiansToDegrees();
            var invertedAngle = 180 - angle;
            signedAngles.Add(invertedAngle);
        }

        var sum = polygon.SumOfInternalAngles();

        // A sum other than (n-2)*180 means the opposite winding. A clockwise square turns -90,
        // giving 270s that sum to 1080, and 360 - x restores 90s.
        if (signedAngles.Sum().AlmostEquals(sum, 1E-05))
        {
            return signedAngles;
        }

        return signedAngles.Select(x => 360 - x).ToList();
    }
    
    public static IEnumerable<Line> SubParts(this Polygon polygon)
    {
        return polygon.ISubParts().Cast<Line>();
    }
    
    public static double SumOfInternalAngles(this Polygon polygon)
    {
        if (polygon.Vertices.Count < 3)
        {
            return 0;
        }

        return (polygon.Vertices.Count - 2) * 180;
    }

    public static Polyline ToClosedPolyline(this Polygon polygon)
    {
        var closedVertices = polygon.Vertices.ToList();
        // Repeating the first vertex adds the closing edge to the polyline.
        closedVertices.Add(polygon.Vertices[0]);

        return BH.Engine.Geometry.Create.Polyline(
            closedVertices
        );
    }

    public static Polygon Transform(this Polygon polygon,
        TransformMatrix transform)
    {
        return new Polygon(polygon.Vertices
            .Select(x =>
                x.Transform(transform))
            .ToList());
    }
    
    /// <summary>
    /// Inserts the given points that lie on the polygon as new vertices, ordered along the polygon.
    /// </summary>
    public static Polygon InsertVertices(this Polygon polygon,
        IEnumerable<Point> points)
    {
        var vertexList = polygon.Vertices.ToList();

        // New points are kept only if they are not already vertices and lie within 1E-5 of the
        // outline. Distinct drops repeats, and ordering by the polygon parameter places each point
        // between the vertices of its edge.
        return BH.Engine.Geometry.Create.Polygon(points
            .Where(x => !vertexList.Contains(x, PointComparer.Instance))
            .ToList()
            .Where(x => BH.Engine.Geometry.Query.Distance(x, (Polyline)polygon).AlmostZero(1E-05))
            .ToList()
            .Concat(vertexList)
            .Distinct(PointComparer.Instance)
            .OrderBy(x => polygon.IParameterAtPoint(x)).ToList());
    }   

    public static int ClosestSegmentIndex(this Polygon polygon, Point point)
    {
        // MinBy keeps the first segment when distances tie.
        var closest = polygon.ISubParts().Cast<Line>()
            .Select((line, index) => new
            {
                Segment = line,
                Index = index
            }).MinBy(s => BH.Engine.Geometry.Query.Distance(point, s.Segment));

        return closest.Index;
    }

    public static Vector GetOutwardPerpendicularAtSegment(this Polygon polygon, int segmentIndex)
    {
        var segment = polygon.SubParts().ElementAtOrDefault(segmentIndex);
        var normal = polygon.Normal();
        
        if (segment == null)
        {
            return default;
        }

        // The edge direction crossed with the polygon normal lies at right angles to the edge, and
        // its side follows from the direction and the normal.
        var cross = segment.Direction().CrossProduct(normal);
        return cross.Unitized();
    }
    
    public static bool TryOffsetSegment(this Polygon polygon, double amount, int index, out Polygon result)
    {
        result = polygon;
        // A segment index equals its start vertex index, so the valid range is the vertex count.
        if (index < 0 || index >= polygon.Vertices.Count)
        {
            return false;
        }

        var points = polygon.Vertices.ToList();
        var prevInPoint = points[(index - 1 + polygon.Vertices.Count) % polygon.Vertices.Count];
        var inPoint = points[index];
        var outPoint = points[(index + 1) % polygon.Vertices.Count];
        var nextOutPoint = points[(index + 2) % polygon.Vertices.Count];

        var perpendicular = polygon.GetOutwardPerpendicularAtSegment(index);

        // Both edge ends move by the same vector. For the square (0,0),(1,0),(1,1),(0,1) with
        // index 0, amount 1 and perpendicular (0,-1), they become (0,-1) and (1,-1).
        var newInPoint = inPoint + perpendicular * amount;
        var newOutPoint = outPoint + perpendicular * amount;
        
        var newPoints = points.Take(index).ToList();
        // On the last segment the end point is the first vertex, which its moved copy replaces.
        if (index == points.Count - 1)
        {
            newPoints.RemoveAt(0);
        }

        // When the previous edge runs straight into this one, the original vertex is kept, so a
        // short link joins it to the moved edge instead of tilting it.
        if (new List<Point> { prevInPoint, inPoint, outPoint }.AreColinear2D())
        {
            newPoints.Add(inPoint);
        }
        
        newPoints.Add(newInPoint);
        newPoints.Add(newOutPoint);

        if (new List<Point> { inPoint, outPoint, nextOutPoint }.AreColinear2D())
        {
            newPoints.Add(outPoint);
        }

        // The vertices after the edge's end follow; for the last index there are none.
        newPoints.AddRange(points.Skip(index + 2));

        var resultPolygon = BH.Engine.Geometry.Create.Polygon(newPoints.ToList());

        if (resultPolygon == null)
        {
            return false;
        }

        // On a false return from here, result still holds the rebuilt polygon.
        result = resultPolygon.RemovedColinear();

        return result is not null && !result.IsSelfIntersecting();
    }

    public static Polygon RemovedColinear(this Polygon polygon)
    {
        var points = polygon.Vertices;
        var result = new List<Point>();

        for (var i = 0; i < points.Count; i++)
        {
            // Neighbours come from the input list, so each vertex is judged against the original
            // shape rather than the filtered result.
            var prev = points[(i - 1 + points.Count) % points.Count];
            var curr = points[i];
            var next = points[(i + 1) % points.Count];

            var isColinear = new List<Point> { prev, curr, next }.AreColinear2D();
            if (!isColinear)
            {
                result.Add(curr);
            }
        }

        return new Polygon(result.ToList());
    }
}
