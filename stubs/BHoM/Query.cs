// Replacement for BHoM's BH.Engine.Geometry.Query (own code, written from the callers).
using BH.oM.Geometry;
using static BH.Engine.Geometry.K;

namespace BH.Engine.Geometry
{
    public static class Query
    {
        // ---- points along curves ----
        public static Point IStartPoint(this ICurve curve) => curve is Polyline pl ? pl.ControlPoints.FirstOrDefault() : curve is Polygon pg ? pg.Vertices.FirstOrDefault()
            : Prims(curve).Select(p => At(p, 0)).FirstOrDefault();
        public static Point IEndPoint(this ICurve curve) => curve is Polyline pl ? pl.ControlPoints.LastOrDefault() : curve is Polygon pg ? pg.Vertices.FirstOrDefault()
            : Prims(curve).Select(p => At(p, 1)).LastOrDefault();
        public static Point StartPoint(this PolyCurve curve) => IStartPoint(curve);
        public static Point EndPoint(this PolyCurve curve) => IEndPoint(curve);
        public static Point StartPoint(this Arc arc) => arc.Start;
        public static Point EndPoint(this Arc arc) => arc.End;

        public static double ILength(this ICurve curve) => K.Length(curve);
        public static double Length(this Line line) => D(line.Start, line.End);
        public static double Length(this Polyline curve) => K.Length(curve);
        public static double Length(this PolyCurve curve) => K.Length(curve);
        public static double Length(this Vector v) => Len(v);

        public static Point IPointAtLength(this ICurve curve, double length) { var (p, t) = Locate(curve, length); return p == null ? null : At(p, t); }
        public static Point PointAtLength(this Line curve, double length) => IPointAtLength(curve, length);
        public static Point PointAtLength(this PolyCurve curve, double length) => IPointAtLength(curve, length);
        public static Point IPointAtParameter(this ICurve curve, double t) => IPointAtLength(curve, Math.Clamp(t, 0, 1) * K.Length(curve));
        public static Point PointAtParameter(this Arc curve, double t) => IPointAtParameter(curve, t);
        public static Point PointAtParameter(this Polyline curve, double t) => IPointAtParameter(curve, t);
        public static Point PointAtParameter(this PolyCurve curve, double t) => IPointAtParameter(curve, t);
        public static Vector TangentAtLength(this PolyCurve curve, double length) { var (p, t) = Locate(curve, length); return p == null ? null : Tan(p, t); }
        public static double IParameterAtPoint(this ICurve curve, Point point) => ParamAt(curve, point);
        public static double ParameterAtPoint(this Line curve, Point point) => ParamAt(curve, point);

        // ---- defining points and parts ----
        public static List<Point> IControlPoints(this ICurve curve) => curve switch
        {
            Polyline pl => pl.ControlPoints.ToList(),
            Polygon pg => ((Polyline)pg).ControlPoints,
            Line l => new List<Point> { l.Start, l.End },
            Arc a => new List<Point> { a.Start, a.Mid, a.End },
            Circle c => Approx(c),
            PolyCurve pc => Joints(pc.Curves, false),
            BoundaryCurve bc => Joints(bc.Curves, false),
            NurbsCurve n => n.ControlPoints.ToList(),
            _ => new List<Point>()
        };

        static List<Point> Joints(IEnumerable<ICurve> curves, bool dropClosing)
        {
            var r = new List<Point>();
            foreach (var p in curves.SelectMany(IControlPoints))
                if (r.Count == 0 || D(r[^1], p) > Tolerance.Distance) r.Add(p);
            if (dropClosing && r.Count > 1 && D(r[0], r[^1]) <= Tolerance.Distance) r.RemoveAt(r.Count - 1);
            return r;
        }

        public static List<Point> ControlPoints(this PolyCurve curve) => Joints(curve.Curves, false);
        public static List<Point> ControlPoints(this Polygon curve) => ((Polyline)curve).ControlPoints;

        public static List<Point> Vertices(this Polyline curve, double tolerance = Tolerance.Distance)
        {
            var r = new List<Point>();
            foreach (var p in curve.ControlPoints) if (r.Count == 0 || D(r[^1], p) > tolerance) r.Add(p);
            if (r.Count > 1 && D(r[0], r[^1]) <= tolerance) r.RemoveAt(r.Count - 1);
            return r;
        }
        public static List<int> Vertices(this Face face) => face.D == -1 ? new List<int> { face.A, face.B, face.C } : new List<int> { face.A, face.B, face.C, face.D };

        public static List<ICurve> Curves(this PolyCurve curve) => curve.Curves.ToList();
        public static List<ICurve> ISubParts(this ICurve curve) => Prims(curve);
        public static List<Line> SubParts(this Polyline curve) => Prims(curve).Cast<Line>().ToList();

        public static Point Average(this IEnumerable<Point> points)
        {
            var l = points.ToList();
            return new Point { X = l.Average(p => p.X), Y = l.Average(p => p.Y), Z = l.Average(p => p.Z) };
        }

        // ---- vectors ----
        public static Vector Direction(this Line line) => Unit(line.End - line.Start);
        public static Vector CrossProduct(this Vector a, Vector b) => Cross(a, b);
        internal static Vector Normalise(this Vector v) => Unit(v);
        public static double SignedAngle(this Vector a, Vector b, Vector normal)
        {
            double ang = Math.Atan2(Len(Cross(a, b)), Dot(a, b));
            return Dot(Cross(a, b), normal) < 0 ? -ang : ang;
        }
        public static double SignedAngle(this Line a, Line b, Vector normal) => SignedAngle(Direction(a), Direction(b), normal);

        public static bool IsEqual(this Point a, Point b, double tolerance = Tolerance.Distance) => D(a, b) <= tolerance;
        public static bool IsEqual(this Vector a, Vector b, double tolerance = Tolerance.Distance) => Len(a - b) <= tolerance;

        // ---- distances ----
        public static double Distance(this Point a, Point b) => D(a, b);
        public static double Distance(this Point p, Line line) => Dist(line, p);
        public static double Distance(this Point p, Polyline curve) => IDistance(p, curve);
        public static double IDistance(this Point p, ICurve curve) => Prims(curve).Select(q => Dist(q, p)).DefaultIfEmpty(double.MaxValue).Min();

        // ---- shape predicates ----
        public static bool IIsClosed(this ICurve curve, double tolerance = Tolerance.Distance) => curve switch
        {
            Polygon or Circle => true,
            Line => false,
            _ => Prims(curve).Count > 0 && !(curve is Arc a && D(a.Start, a.End) > tolerance) && D(IStartPoint(curve), IEndPoint(curve)) <= tolerance
                 && K.Length(curve) > tolerance
        };
        public static bool IsClosed(this Polyline curve, double tolerance = Tolerance.Distance) => IIsClosed(curve, tolerance);
        public static bool IsClosed(this PolyCurve curve, double tolerance = Tolerance.Distance) => IIsClosed(curve, tolerance);

        public static bool IIsLinear(this ICurve curve, double tolerance = Tolerance.Distance)
        {
            var ps = Prims(curve);
            if (ps.Count == 0 || ps.Any(p => !(p is Line))) return false;
            var pts = Approx(curve);
            Point a = pts[0], b = pts.OrderBy(p => -D(a, p)).First();
            var l = new Line { Start = a, End = b };
            return pts.All(p => Dist(l, p) <= tolerance);
        }

        static (Point o, Vector n) Fit(ICurve curve)
        {
            var pts = Approx(curve);
            var n = Newell(pts);
            if (Len(n) < 1e-12) // open or straight: any plane through the chord and a third point
                for (int i = 2; i < pts.Count && Len(n) < 1e-12; i++) n = Cross(pts[1] - pts[0], pts[i] - pts[0]);
            if (curve is Arc or Circle) n = AD(Prims(curve)[0]).N;
            return (pts.Count == 0 ? null : pts[0], Unit(n));
        }

        public static bool IIsPlanar(this ICurve curve, double tolerance = Tolerance.Distance)
        {
            var (o, n) = Fit(curve);
            if (o == null || Len(n) == 0) return true;
            return Approx(curve).All(p => Math.Abs(Dot(p - o, n)) <= Math.Max(tolerance, 1e-9));
        }
        public static bool IsPlanar(this PolyCurve curve, double tolerance = Tolerance.Distance) => IIsPlanar(curve, tolerance);

        public static Vector INormal(this ICurve curve) => Fit(curve).n;
        public static Vector Normal(this Polygon curve) => INormal(curve);
        /// <summary>
        /// The tolerance argument is ignored in this stub, whereas BHoM's Normal uses it when it
        /// checks the curve.
        /// </summary>
        public static Vector Normal(this Polyline curve, double tolerance = Tolerance.Distance) => INormal(curve);

        /// <summary>Clockwise when seen from the tip of the normal.</summary>
        public static bool IIsClockwise(this ICurve curve, Vector normal) => Dot(Newell(Approx(curve)), normal) < 0;

        public static bool IIsSelfIntersecting(this ICurve curve, double tolerance = Tolerance.Distance)
        {
            var ps = Prims(curve);
            bool closed = IIsClosed(curve, tolerance);
            for (int i = 0; i < ps.Count; i++)
                for (int j = i + 1; j < ps.Count; j++)
                {
                    var x = Inter(ps[i], ps[j], tolerance);
                    bool next = j == i + 1, wrap = closed && i == 0 && j == ps.Count - 1;
                    if (next) x.RemoveAll(p => D(p, At(ps[i], 1)) <= tolerance);
                    if (wrap) x.RemoveAll(p => D(p, At(ps[i], 0)) <= tolerance);
                    if (x.Count > 0) return true;
                }
            return false;
        }
        public static bool IsSelfIntersecting(this Polygon curve, double tolerance = Tolerance.Distance) => IIsSelfIntersecting(curve, tolerance);

        // ---- containment (in plan) ----
        public static bool IIsContaining(this ICurve curve, List<Point> points, bool acceptOnEdge = true, double tolerance = Tolerance.Distance)
        {
            if (curve == null || !IIsClosed(curve, tolerance)) return false;
            var ring = Approx(curve);
            return points.All(p => Side(curve, ring, p, tolerance) is var s && (s == 1 || (s == 0 && acceptOnEdge)));
        }

        public static bool IIsContaining(this ICurve curve, ICurve curve2, bool acceptOnEdge = true, double tolerance = Tolerance.Distance)
        {
            if (curve == null || curve2 == null || !IIsClosed(curve, tolerance)) return false;
            var x = Inters(curve, curve2, tolerance);
            if (x.Count > 0 && !acceptOnEdge) return false;
            var pieces = x.Count == 0 ? Prims(curve2) : Modify.ISplitAtPoints(curve2, x.Concat(new[] { IStartPoint(curve2) }).ToList(), tolerance).SelectMany(Prims).ToList();
            var test = pieces.SelectMany(p => new[] { At(p, 0), At(p, 0.5), At(p, 1) }).ToList();
            return IIsContaining(curve, test, acceptOnEdge, tolerance);
        }

        public static bool IsContaining(this PolyCurve curve, List<Point> points, bool acceptOnEdge = true, double tolerance = Tolerance.Distance) => IIsContaining((ICurve)curve, points, acceptOnEdge, tolerance);

        // ---- intersections ----
        public static List<Point> ICurveIntersections(this ICurve curve1, ICurve curve2, double tolerance = Tolerance.Distance) => Inters(curve1, curve2, tolerance);

        public static List<Point> LineIntersections(this Line line1, Line line2, bool useInfiniteLines = false)
        {
            var r = new List<Point>();
            LL(line1, line2, Tolerance.Distance, r, useInfiniteLines);
            return r;
        }

        // ---- areas and boxes ----
        public static double IArea(this IGeometry geometry) => geometry switch
        {
            PlanarSurface s => Area(s),
            ICurve c => IIsClosed(c) ? ClosedArea(c) : 0,
            _ => 0
        };
        /// <summary>Chord polygon plus the circular segments of the arcs (exact for lines and arcs).</summary>
        static double ClosedArea(ICurve c)
        {
            var n = Unit(Newell(Approx(c)));
            var ps = Prims(c);
            double a = Dot(Newell(ps.Select(p => At(p, 0)).ToList()), n) / 2;
            foreach (var p in ps.Where(p => !(p is Line)))
            {
                var d = AD(p);
                a += Math.Sign(Dot(d.N, n)) * d.R * d.R / 2 * (d.Sweep - Math.Sin(d.Sweep));
            }
            return Math.Abs(a);
        }

        public static double Area(this PolyCurve curve) => IArea(curve);
        public static double Area(this PlanarSurface surface) => IArea(surface.ExternalBoundary) - surface.InternalBoundaries.Sum(IArea);

        public static BoundingBox IBounds(this IGeometry geometry) => geometry switch
        {
            ICurve c => Box(Approx(c)),
            PlanarSurface s => IBounds(s.ExternalBoundary),
            Mesh m => Box(m.Vertices),
            Point p => Box(new List<Point> { p }),
            _ => null
        };
        public static BoundingBox Bounds(this Mesh mesh) => Box(mesh.Vertices);

        static BoundingBox Box(List<Point> pts) => pts.Count == 0 ? null : new BoundingBox
        {
            Min = new Point { X = pts.Min(p => p.X), Y = pts.Min(p => p.Y), Z = pts.Min(p => p.Z) },
            Max = new Point { X = pts.Max(p => p.X), Y = pts.Max(p => p.Y), Z = pts.Max(p => p.Z) }
        };

        public static Point Centre(this BoundingBox box) => (box.Min + box.Max) / 2;
        public static double Height(this BoundingBox box) => box.Max.Z - box.Min.Z;

        public static bool IsValid(this Mesh mesh) => mesh.Faces.All(f => Vertices(f).All(i => i >= 0 && i < mesh.Vertices.Count));
    }
}

namespace BH.Engine.Spatial
{
    public static class Query
    {
        public static double Length(BH.oM.Geometry.ICurve curve) => BH.Engine.Geometry.Query.ILength(curve);
    }
}
