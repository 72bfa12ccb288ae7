// Stand-in for Rhino (RhinoCommon): a plain-data version of the geometry value types the QuaveNex
// code calls, written for this project; Rhino itself is the CAD host and is not rebuilt.
using Rhino.Collections;
using Rhino.Geometry;

namespace Rhino.Collections
{
    public class Point3dList : List<Point3d> { }
}

namespace Rhino.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double DistanceTo(Point3d other) => Sub(other).Len;
        internal Vector3d Sub(Point3d o) => new Vector3d(X - o.X, Y - o.Y, Z - o.Z);
        internal Point3d Add(Vector3d v, double s = 1) => new Point3d(X + s * v.X, Y + s * v.Y, Z + s * v.Z);
        internal Point3d Lerp(Point3d b, double t) => Add(b.Sub(this), t);
        // Coincidence test used for closure and joins: exact up to rounding of the coordinates.
        internal bool Same(Point3d b, double tol = 0) => DistanceTo(b) <= tol + 1e-9 + 1e-12 * (Math.Abs(X) + Math.Abs(Y) + Math.Abs(Z));
    }

    public struct Vector3d
    {
        /// <summary>
        /// Components are internal fields here, so plug-in code cannot read them; RhinoCommon's
        /// Vector3d has public X, Y and Z properties.
        /// </summary>
        internal double X, Y, Z;
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        /// <summary>Perpendicular within Rhino's default angle tolerance of one degree.</summary>
        public bool IsPerpendicularTo(Vector3d other)
        {
            var l = Len * other.Len;
            return l > 0 && Math.Abs(Dot(other)) / l <= Math.Sin(Math.PI / 180);
        }
        internal double Dot(Vector3d o) => X * o.X + Y * o.Y + Z * o.Z;
        internal Vector3d Cross(Vector3d o) => new Vector3d(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);
        internal Vector3d Mul(double s) => new Vector3d(X * s, Y * s, Z * s);
        internal Vector3d Plus(Vector3d o, double s = 1) => new Vector3d(X + s * o.X, Y + s * o.Y, Z + s * o.Z);
        internal double Len => Math.Sqrt(Dot(this));
        internal Vector3d Unit => Mul(1 / Len);
    }

    public struct Plane
    {
        /// <summary>
        /// Origin and axes are internal here; RhinoCommon's Plane exposes them as public Origin,
        /// XAxis, YAxis and ZAxis properties.
        /// </summary>
        internal Point3d O;
        internal Vector3d X, Y, Z;
        public Plane(Point3d origin, Vector3d normal)
        {
            O = origin;
            Z = normal.Unit;
            X = (Math.Abs(Z.Y) < 0.9 ? new Vector3d(0, 1, 0).Cross(Z) : Z.Cross(new Vector3d(1, 0, 0))).Unit;
            Y = Z.Cross(X);
        }
        internal Plane(Point3d o, Vector3d x, Vector3d z) { O = o; Z = z.Unit; X = x.Unit; Y = Z.Cross(X); }
        public static Plane WorldXY => new Plane(new Point3d(), Vector3d.ZAxis);
        public Vector3d Normal => Z;
        internal Point3d At(double u, double v) => O.Add(X, u).Add(Y, v);
        internal (double u, double v) Uv(Point3d p) { var d = p.Sub(O); return (d.Dot(X), d.Dot(Y)); }
        internal double Dist(Point3d p) => p.Sub(O).Dot(Z);
    }

    public struct Line
    {
        /// <summary>
        /// This stub has no constructor and no setters, so every Line is the default one with both
        /// ends at the origin; RhinoCommon's Line can be built from two points and its ends can be
        /// set.
        /// </summary>
        public Point3d From { get; }
        public Point3d To { get; }
    }

    public struct Arc
    {
        internal Plane Pl;
        internal double R, Angle;
        /// <summary>The arc from start through the interior point to the end.</summary>
        public Arc(Point3d startPoint, Point3d pointOnInterior, Point3d endPoint)
        {
            var a = pointOnInterior.Sub(startPoint);
            var b = endPoint.Sub(startPoint);
            var n = a.Cross(b);
            var c = startPoint.Add(b.Mul(a.Dot(a)).Plus(a, -b.Dot(b)).Cross(n).Mul(1 / (2 * n.Dot(n))));
            Pl = new Plane(c, startPoint.Sub(c), a.Cross(endPoint.Sub(pointOnInterior)));
            R = startPoint.DistanceTo(c);
            var (u, v) = Pl.Uv(endPoint);
            Angle = Math.Atan2(v, u);
            if (Angle <= 0) Angle += 2 * Math.PI;
        }
        internal Arc(Plane pl, double r, double angle) { Pl = pl; R = r; Angle = angle; }
        public Point3d StartPoint => At(0);
        public Point3d MidPoint => At(Angle / 2);
        public Point3d EndPoint => At(Angle);
        internal Point3d At(double t) => Pl.At(R * Math.Cos(t), R * Math.Sin(t));
        public NurbsCurve ToNurbsCurve() => NurbsCurve.FromArc(Pl, R, Angle);
    }

    public struct Circle
    {
        internal Plane Pl;
        public Circle(Plane plane, double radius) { Pl = plane; Radius = radius; }
        public Point3d Center => Pl.O;
        public double Radius { get; }
        public NurbsCurve ToNurbsCurve() => NurbsCurve.FromArc(Pl, Radius, 2 * Math.PI);
    }

    public struct MeshFace
    {
        /// <summary>A triangle repeats C in D.</summary>
        public MeshFace(int a, int b, int c) : this(a, b, c, c) { }
        public MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }
        public int A { get; }
        public int B { get; }
        public int C { get; }
        public int D { get; }
    }

    public struct Transform
    {
        double[] m; // row-major 4x4; null = the zero transform
        double this[int i] => m == null ? 0 : m[i];
        public double M00 => this[0]; public double M01 => this[1]; public double M02 => this[2]; public double M03 => this[3];
        public double M10 => this[4]; public double M11 => this[5]; public double M12 => this[6]; public double M13 => this[7];
        public double M20 => this[8]; public double M21 => this[9]; public double M22 => this[10]; public double M23 => this[11];
        public double M30 => this[12]; public double M31 => this[13]; public double M32 => this[14]; public double M33 => this[15];

        /// <summary>Scales by the factors along the plane's X, Y and Z axes about its origin.</summary>
        public static Transform Scale(Plane plane, double xScaleFactor, double yScaleFactor, double zScaleFactor)
        {
            var ax = new[] { plane.X, plane.Y, plane.Z };
            var s = new[] { xScaleFactor, yScaleFactor, zScaleFactor };
            var o = new[] { plane.O.X, plane.O.Y, plane.O.Z };
            var m = new double[16];
            m[15] = 1;
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                    for (int k = 0; k < 3; k++)
                        m[4 * i + j] += s[k] * C(ax[k], i) * C(ax[k], j);
                m[4 * i + 3] = o[i] - m[4 * i] * o[0] - m[4 * i + 1] * o[1] - m[4 * i + 2] * o[2];
            }
            return new Transform { m = m };
        }
        static double C(Vector3d v, int i) => i == 0 ? v.X : i == 1 ? v.Y : v.Z;
        internal Point3d Apply(Point3d p)
        {
            var t = this;
            double R(int r) => t[4 * r] * p.X + t[4 * r + 1] * p.Y + t[4 * r + 2] * p.Z + t[4 * r + 3];
            var w = R(3);
            return new Point3d(R(0) / w, R(1) / w, R(2) / w);
        }
    }

    public struct BoundingBox
    {
        /// <summary>
        /// The constructor is internal here, unlike RhinoCommon's public BoundingBox constructor
        /// from a collection of points.
        /// </summary>
        internal BoundingBox(IEnumerable<Point3d> pts)
        {
            var l = pts.ToList();
            Min = new Point3d(l.Min(p => p.X), l.Min(p => p.Y), l.Min(p => p.Z));
            Max = new Point3d(l.Max(p => p.X), l.Max(p => p.Y), l.Max(p => p.Z));
        }
        public Point3d Min { get; }
        public Point3d Max { get; }
        public Point3d Center => Min.Lerp(Max, 0.5);
    }

    /// <summary>An ordered list of points; closed when at least 4 points and the last equals the first.</summary>
    public class Polyline : Point3dList
    {
        internal Polyline(IEnumerable<Point3d> pts) => AddRange(pts);
        public bool IsClosed => Count >= 4 && this[0].Same(this[Count - 1]);
        /// <summary>At least one segment and no zero-length segment.</summary>
        public bool IsValid => Count >= 2 && Enumerable.Range(1, Count - 1).All(i => this[i].DistanceTo(this[i - 1]) > 0);
    }
}
