// Replacement for BHoM's BH.Engine.Geometry.Create / BH.Engine.Data.Create (own code, written from the callers).
using BH.oM.Geometry;

namespace BH.Engine.Geometry
{
    public static class Create
    {
        public static Point Point(double x, double y, double z) => new Point { X = x, Y = y, Z = z };
        public static Vector Vector(double x, double y, double z) => new Vector { X = x, Y = y, Z = z };
        public static Vector Vector(Point p) => new Vector { X = p.X, Y = p.Y, Z = p.Z };
        public static Line Line(Point start, Point end) => new Line { Start = start, End = end };
        public static Arc Arc(Point start, Point mid, Point end) => new Arc { Start = start, Mid = mid, End = end };
        public static Circle Circle(Point centre, double radius) => new Circle { Centre = centre, Normal = oM.Geometry.Vector.ZAxis, Radius = radius };
        public static Polyline Polyline(IEnumerable<Point> points) => new Polyline { ControlPoints = points.ToList() };
        public static PolyCurve PolyCurve(IEnumerable<ICurve> curves) => new PolyCurve { Curves = curves.ToList() };
        public static BoundaryCurve BoundaryCurve(List<ICurve> curves, double tolerance = Tolerance.Distance) => new BoundaryCurve(curves);
        public static Face Face(int a, int b, int c, int d = -1) => new Face { A = a, B = b, C = c, D = d };
        public static Mesh Mesh(List<Point> vertices, List<Face> faces) => new Mesh { Vertices = vertices, Faces = faces };
        public static Plane Plane(Point origin, Vector normal) => new Plane { Origin = origin, Normal = normal };
        public static Extrusion Extrusion(ICurve curve, Vector direction, bool capped = true) => new Extrusion { Curve = curve, Direction = direction, Capped = capped };

        /// <summary>Closed polygon from its corners; repeated points and the closing point are dropped; null below 3 corners.</summary>
        public static Polygon Polygon(List<Point> points, double tolerance = Tolerance.Distance)
        {
            var pts = new List<Point>();
            foreach (var p in points ?? new List<Point>())
                if (p != null && (pts.Count == 0 || pts[^1].Distance(p) > tolerance)) pts.Add(p);
            while (pts.Count > 1 && pts[0].Distance(pts[^1]) <= tolerance) pts.RemoveAt(pts.Count - 1);
            return pts.Count < 3 ? null : new Polygon(pts);
        }

        /// <summary>Surface from a closed planar outline; only the internal curves lying inside it are kept as holes.</summary>
        public static PlanarSurface PlanarSurface(ICurve externalBoundary, List<ICurve> internalBoundaries = null, double tolerance = Tolerance.Distance)
        {
            if (externalBoundary == null || !externalBoundary.IIsClosed(tolerance) || !externalBoundary.IIsPlanar(tolerance)) return null;
            var holes = (internalBoundaries ?? new List<ICurve>()).Where(c => c != null && c.IIsClosed(tolerance) && externalBoundary.IIsContaining(c, true, tolerance)).ToList();
            return new PlanarSurface(externalBoundary, holes);
        }

        public static Cartesian CartesianCoordinateSystem(Point origin, Vector x, Vector y)
        {
            var ux = x.Normalise();
            var uz = ux.CrossProduct(y).Normalise();
            return new Cartesian { Origin = origin, X = ux, Y = uz.CrossProduct(ux), Z = uz };
        }

        /// <summary>Matrix moving geometry given in world axes onto the local frame (columns X, Y, Z, origin).</summary>
        public static TransformMatrix OrientationMatrixGlobalToLocal(Cartesian cs)
        {
            var m = new TransformMatrix();
            Vector[] cols = { cs.X, cs.Y, cs.Z, Vector(cs.Origin) };
            for (int c = 0; c < 4; c++) { m.Matrix[0, c] = cols[c].X; m.Matrix[1, c] = cols[c].Y; m.Matrix[2, c] = cols[c].Z; }
            return m;
        }
    }
}

namespace BH.Engine.Data
{
    public static class Create
    {
        public static BH.oM.Data.Collections.Domain Domain(double min, double max) => new BH.oM.Data.Collections.Domain(min, max);
    }
}
