// Replacement for the BHoM object model (BH.oM.*): only the types and members the QuaveNex code uses.
// Own code written from the callers; plain data with public settable members so Newtonsoft round-trips it.
// Namespaces the code imports without using anything from them (a type makes each exist).
namespace BH.oM.Base { internal static class Ns { } }
namespace BH.oM.Base.Attributes { internal static class Ns { } }
namespace BH.Engine.Base { internal static class Ns { } }

namespace BH.oM.Geometry
{
    public interface IGeometry { }
    public interface ICurve : IGeometry { }

    public static class Tolerance
    {
        public const double Distance = 1e-6;
        public const double Angle = 1e-6;
    }

    public class Point : IGeometry
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public static Point Origin => new Point();
        public static Point operator +(Point p, Vector v) => new Point { X = p.X + v.X, Y = p.Y + v.Y, Z = p.Z + v.Z };
        public static Point operator -(Point p, Vector v) => new Point { X = p.X - v.X, Y = p.Y - v.Y, Z = p.Z - v.Z };
        public static Point operator +(Point p, Point q) => new Point { X = p.X + q.X, Y = p.Y + q.Y, Z = p.Z + q.Z };
        public static Vector operator -(Point p, Point q) => new Vector { X = p.X - q.X, Y = p.Y - q.Y, Z = p.Z - q.Z };
        public static Point operator /(Point p, double d) => new Point { X = p.X / d, Y = p.Y / d, Z = p.Z / d };
        public override string ToString() => $"({X}, {Y}, {Z})";
    }

    public class Vector : IGeometry
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public static Vector ZAxis => new Vector { Z = 1 };
        public static Vector operator +(Vector a, Vector b) => new Vector { X = a.X + b.X, Y = a.Y + b.Y, Z = a.Z + b.Z };
        public static Vector operator -(Vector a, Vector b) => new Vector { X = a.X - b.X, Y = a.Y - b.Y, Z = a.Z - b.Z };
        public static Vector operator -(Vector a) => new Vector { X = -a.X, Y = -a.Y, Z = -a.Z };
        public static Vector operator *(Vector a, double d) => new Vector { X = a.X * d, Y = a.Y * d, Z = a.Z * d };
        public static Vector operator /(Vector a, double d) => new Vector { X = a.X / d, Y = a.Y / d, Z = a.Z / d };
        public override string ToString() => $"<{X}, {Y}, {Z}>";
    }

    public class Line : ICurve
    {
        public Point Start { get; set; }
        public Point End { get; set; }
    }

    public class Polyline : ICurve
    {
        public List<Point> ControlPoints { get; set; } = new List<Point>();
    }

    /// <summary>Closed polygon: distinct corners, the first one not repeated at the end.</summary>
    public class Polygon : ICurve
    {
        public Polygon(List<Point> vertices) { Vertices = vertices ?? new List<Point>(); }
        public List<Point> Vertices { get; set; }
        public static implicit operator Polyline(Polygon p) =>
            p == null ? null : new Polyline { ControlPoints = p.Vertices.Count == 0 ? new List<Point>() : p.Vertices.Append(p.Vertices[0]).ToList() };
    }

    public class PolyCurve : ICurve
    {
        public List<ICurve> Curves { get; set; } = new List<ICurve>();
    }

    /// <summary>Closed loop made of chained curves.</summary>
    public class BoundaryCurve : ICurve
    {
        public BoundaryCurve(IEnumerable<ICurve> curves) { Curves = (curves ?? Enumerable.Empty<ICurve>()).ToList().AsReadOnly(); }
        public IReadOnlyList<ICurve> Curves { get; }
        public static explicit operator PolyCurve(BoundaryCurve b) => b == null ? null : new PolyCurve { Curves = b.Curves.ToList() };
    }

    /// <summary>Circular arc through Start, a point on the arc (Mid) and End.</summary>
    public class Arc : ICurve
    {
        /// <summary>
        /// BHoM's own Arc is stored as a coordinate system, a radius and start and end angles; this
        /// stub keeps three points on the arc instead.
        /// </summary>
        public Point Start { get; set; }
        public Point Mid { get; set; }
        public Point End { get; set; }
    }

    public class Circle : ICurve
    {
        public Point Centre { get; set; }
        public Vector Normal { get; set; } = Vector.ZAxis;
        public double Radius { get; set; }
    }

    public class NurbsCurve : ICurve
    {
        /// <summary>
        /// BHoM's NurbsCurve also carries weights and knots. This stub keeps only control points,
        /// so Modify maps and flips it as a plain list of points.
        /// </summary>
        public List<Point> ControlPoints { get; set; } = new List<Point>();
    }

    public class PlanarSurface : IGeometry
    {
        public PlanarSurface(ICurve externalBoundary, List<ICurve> internalBoundaries)
        {
            ExternalBoundary = externalBoundary;
            InternalBoundaries = internalBoundaries ?? new List<ICurve>();
        }
        public ICurve ExternalBoundary { get; set; }
        public List<ICurve> InternalBoundaries { get; set; }
    }

    public class Face : IGeometry
    {
        public int A { get; set; }
        public int B { get; set; }
        public int C { get; set; }
        public int D { get; set; } = -1;
    }

    public class Mesh : IGeometry
    {
        public List<Point> Vertices { get; set; } = new List<Point>();
        public List<Face> Faces { get; set; } = new List<Face>();
    }

    public class BoundingBox : IGeometry
    {
        public Point Min { get; set; } = new Point();
        public Point Max { get; set; } = new Point();
    }

    /// <summary>4×4 matrix for column vectors (p' = M·p, translation in [0..2,3]).</summary>
    public class TransformMatrix : IGeometry
    {
        public double[,] Matrix { get; set; } = new double[4, 4] { { 1, 0, 0, 0 }, { 0, 1, 0, 0 }, { 0, 0, 1, 0 }, { 0, 0, 0, 1 } };
        public static TransformMatrix Identity => new TransformMatrix();
    }

    public class Extrusion : IGeometry
    {
        public ICurve Curve { get; set; }
        public virtual Vector Direction { get; set; }
        public bool Capped { get; set; } = true;
    }

    public class Plane : IGeometry
    {
        public Point Origin { get; set; }
        public Vector Normal { get; set; }
    }

    public class Cartesian : IGeometry
    {
        public Point Origin { get; set; }
        public Vector X { get; set; }
        public Vector Y { get; set; }
        public Vector Z { get; set; }
    }
}

namespace BH.oM.Data.Collections
{
    public class Domain
    {
        public Domain(double min, double max) { Min = min; Max = max; }
        public double Min { get; set; }
        public double Max { get; set; }
    }
}

namespace BH.oM.Graphics
{
    using BH.oM.Geometry;
    public class RenderPoint { public Point Point { get; set; } }
    public class RenderMesh : IGeometry
    {
        public List<RenderPoint> Vertices { get; set; } = new List<RenderPoint>();
        public List<Face> Faces { get; set; } = new List<Face>();
    }
}
