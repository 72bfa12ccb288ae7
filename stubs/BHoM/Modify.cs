// Replacement for BHoM's BH.Engine.Geometry.Modify (own code, written from the callers).
using BH.oM.Geometry;
using static BH.Engine.Geometry.K;

namespace BH.Engine.Geometry
{
    public static class Modify
    {
        // ---- point maps (rotate, translate, transform) ----
        static ICurve Map(ICurve c, Func<Point, Point> f) => c switch
        {
            Line l => new Line { Start = f(l.Start), End = f(l.End) },
            Polyline pl => new Polyline { ControlPoints = pl.ControlPoints.Select(f).ToList() },
            Polygon pg => new Polygon(pg.Vertices.Select(f).ToList()),
            PolyCurve pc => new PolyCurve { Curves = pc.Curves.Select(x => Map(x, f)).ToList() },
            BoundaryCurve bc => new BoundaryCurve(bc.Curves.Select(x => Map(x, f))),
            Arc a => new Arc { Start = f(a.Start), Mid = f(a.Mid), End = f(a.End) },
            Circle ci => new Circle { Centre = f(ci.Centre), Normal = Unit(f(ci.Centre + ci.Normal) - f(ci.Centre)), Radius = D(f(ci.Centre), f(At(ci, 0))) },
            NurbsCurve n => new NurbsCurve { ControlPoints = n.ControlPoints.Select(f).ToList() },
            _ => c
        };

        static PlanarSurface Map(PlanarSurface s, Func<Point, Point> f) => new PlanarSurface(Map(s.ExternalBoundary, f), s.InternalBoundaries.Select(c => Map(c, f)).ToList());

        public static Vector Rotate(this Vector v, double rad, Vector axis)
        {
            var k = Unit(axis);
            return v * Math.Cos(rad) + Cross(k, v) * Math.Sin(rad) + k * (Dot(k, v) * (1 - Math.Cos(rad)));
        }
        public static ICurve IRotate(this ICurve curve, Point origin, Vector axis, double rad) => Map(curve, p => origin + Rotate(p - origin, rad, axis));

        public static Point Translate(this Point p, Vector v) => p + v;
        public static Line Translate(this Line c, Vector v) => (Line)Map(c, p => p + v);
        public static Polyline Translate(this Polyline c, Vector v) => (Polyline)Map(c, p => p + v);
        public static PlanarSurface Translate(this PlanarSurface s, Vector v) => Map(s, p => p + v);

        public static Point Transform(this Point p, TransformMatrix t)
        {
            var m = t.Matrix; double[] x = { p.X, p.Y, p.Z, 1 }, r = new double[4];
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) r[i] += m[i, j] * x[j];
            double w = r[3] == 0 ? 1 : r[3];
            return new Point { X = r[0] / w, Y = r[1] / w, Z = r[2] / w };
        }
        public static Polyline Transform(this Polyline c, TransformMatrix t) => (Polyline)Map(c, p => Transform(p, t));
        public static PlanarSurface Transform(this PlanarSurface s, TransformMatrix t) => Map(s, p => Transform(p, t));
        public static Mesh Transform(this Mesh m, TransformMatrix t) => new Mesh
        {
            Vertices = m.Vertices.Select(p => Transform(p, t)).ToList(),
            Faces = m.Faces.Select(f => new Face { A = f.A, B = f.B, C = f.C, D = f.D }).ToList()
        };

        public static Point Project(this Point p, Plane plane) { var n = Unit(plane.Normal); return p - n * Dot(p - plane.Origin, n); }
        public static Point Project(this Point p, Line line)
        {
            var v = line.End - line.Start; double l2 = Dot(v, v);
            return l2 == 0 ? Copy(line.Start) : line.Start + v * (Dot(p - line.Start, v) / l2);
        }
        public static Point ProjectToXY(this Point p) => new Point { X = p.X, Y = p.Y };
        public static Vector Reverse(this Vector v) => -v;
        public static double Round(this double value, int digits) => Math.Round(value, digits);

        // ---- direction ----
        public static ICurve IFlip(this ICurve curve) => curve switch
        {
            Line l => Flip(l),
            Polyline pl => Flip(pl),
            Polygon pg => new Polygon(Enumerable.Reverse(pg.Vertices).ToList()),
            PolyCurve pc => Flip(pc),
            BoundaryCurve bc => new BoundaryCurve(Enumerable.Reverse(bc.Curves).Select(IFlip)),
            Arc a => new Arc { Start = a.End, Mid = a.Mid, End = a.Start },
            Circle ci => new Circle { Centre = ci.Centre, Normal = -ci.Normal, Radius = ci.Radius },
            NurbsCurve n => new NurbsCurve { ControlPoints = Enumerable.Reverse(n.ControlPoints).ToList() },
            _ => curve
        };
        public static Line Flip(this Line l) => new Line { Start = l.End, End = l.Start };
        public static Polyline Flip(this Polyline pl) => new Polyline { ControlPoints = Enumerable.Reverse(pl.ControlPoints).ToList() };
        public static PolyCurve Flip(this PolyCurve pc) => new PolyCurve { Curves = Enumerable.Reverse(pc.Curves).Select(IFlip).ToList() };

        // ---- splitting ----
        /// <summary>Pieces in order from the start; a closed curve is cut at its seam only when a point lies there.</summary>
        public static List<ICurve> ISplitAtPoints(this ICurve curve, List<Point> points, double tolerance = Tolerance.Distance)
        {
            var ps = Prims(curve);
            double total = ps.Sum(PLen);
            var cuts = points.Where(p => p != null && PlanDist(curve, p) <= tolerance).Select(p => Query.IParameterAtPoint(curve, p) * total).OrderBy(s => s).ToList();
            bool closed = Query.IIsClosed(curve, tolerance);
            bool seam = cuts.Any(s => s <= tolerance || s >= total - tolerance);
            var inner = new List<double>();
            foreach (var s in cuts) if (s > tolerance && s < total - tolerance && (inner.Count == 0 || s - inner[^1] > tolerance)) inner.Add(s);
            var ranges = new List<List<(double, double)>>();
            if (!closed || seam)
            {
                var b = new List<double> { 0 }; b.AddRange(inner); b.Add(total);
                for (int i = 1; i < b.Count; i++) ranges.Add(new() { (b[i - 1], b[i]) });
            }
            else if (inner.Count > 0)
            {
                for (int i = 1; i < inner.Count; i++) ranges.Add(new() { (inner[i - 1], inner[i]) });
                ranges.Add(new() { (inner[^1], total), (0, inner[0]) });
            }
            else return new List<ICurve> { curve };
            return ranges.Select(r => Piece(curve, ps, r)).ToList();
        }

        public static List<Polyline> SplitAtPoints(this Polyline curve, List<Point> points) => ISplitAtPoints(curve, points).Cast<Polyline>().ToList();

        static ICurve Piece(ICurve curve, List<ICurve> ps, List<(double a, double b)> ranges)
        {
            var parts = new List<ICurve>();
            foreach (var (a, b) in ranges)
            {
                double acc = 0;
                foreach (var p in ps)
                {
                    double l = PLen(p), s0 = Math.Max(a, acc), s1 = Math.Min(b, acc + l);
                    if (l > 0 && s1 - s0 > 1e-12) parts.Add(Sub(p, (s0 - acc) / l, (s1 - acc) / l));
                    acc += l;
                }
            }
            if (curve is Polyline or Polygon or NurbsCurve)
            {
                var pts = new List<Point>();
                foreach (var q in parts.SelectMany(x => new[] { At(x, 0), At(x, 1) })) if (pts.Count == 0 || D(pts[^1], q) > 1e-12) pts.Add(q);
                return new Polyline { ControlPoints = pts };
            }
            if (curve is Line or Arc && parts.Count == 1) return parts[0];
            if (curve is Circle && parts.Count > 0)
                return new Arc { Start = At(parts[0], 0), Mid = Query.IPointAtParameter(new PolyCurve { Curves = parts }, 0.5), End = At(parts[^1], 1) };
            return new PolyCurve { Curves = parts };
        }

        // ---- extending ----
        public static Line Extend(this Line line, double start, double end = 0)
        {
            var d = Query.Direction(line);
            return new Line { Start = line.Start - d * start, End = line.End + d * end };
        }

        public static Polyline Extend(this Polyline curve, double start, double end = 0)
        {
            var pts = curve.ControlPoints.ToList();
            if (pts.Count < 2) return new Polyline { ControlPoints = pts };
            pts[0] = pts[0] - Unit(pts[1] - pts[0]) * start;
            pts[^1] = pts[^1] + Unit(pts[^1] - pts[^2]) * end;
            return new Polyline { ControlPoints = pts };
        }

        public static PolyCurve Extend(this PolyCurve curve, double start, double end = 0)
        {
            var parts = curve.Curves.SelectMany(Prims).ToList();
            if (parts.Count == 0) return new PolyCurve();
            double total = parts.Sum(PLen);
            if (start < 0 || end < 0)
            {
                var trimmed = (PolyCurve)Piece(curve, parts, new() { (Math.Max(0, -start), total - Math.Max(0, -end)) });
                return Extend(trimmed, Math.Max(0, start), Math.Max(0, end));
            }
            if (start > 0)
            {
                if (parts[0] is Line l) parts[0] = Extend(l, start, 0);
                else parts.Insert(0, new Line { Start = At(parts[0], 0) - Tan(parts[0], 0) * start, End = At(parts[0], 0) });
            }
            if (end > 0)
            {
                if (parts[^1] is Line l) parts[^1] = Extend(l, 0, end);
                else parts.Add(new Line { Start = At(parts[^1], 1), End = At(parts[^1], 1) + Tan(parts[^1], 1) * end });
            }
            return new PolyCurve { Curves = parts };
        }

        // ---- offsets (NetTopologySuite) ----
        /// <summary>Closed curves: + grows the region (normal omitted or the curve's own); open curves move to dir × normal.</summary>
        public static ICurve IOffset(this ICurve curve, double offset, Vector normal = null, bool tangentExtensions = false, double tolerance = Tolerance.Distance, double angleTolerance = Tolerance.Angle)
        {
            // This stub ignores tangentExtensions and angleTolerance, which BHoM's own IOffset
            // takes into account.
            if (curve is Line line) return Offset(line, offset, normal, tangentExtensions, tolerance, angleTolerance);
            bool asPolyline = curve is Polyline or Polygon;
            List<Point> pts;
            if (Query.IIsClosed(curve, tolerance))
            {
                double s = normal == null || Dot(Query.INormal(curve), normal) >= 0 ? 1 : -1;
                var g = Nts.Poly(curve).Buffer(offset * s, Nts.Mitre);
                var poly = Nts.Polys(g).OrderByDescending(x => x.Area).FirstOrDefault();
                if (poly == null) return null;
                pts = Nts.Pts(poly.ExteriorRing, Approx(curve)[0].Z);
                if (Query.IIsClockwise(curve, Vector.ZAxis) != (K.SignedPlanArea(pts) < 0)) pts.Reverse();
                pts = Nts.StartNear(pts, Query.IStartPoint(curve));
            }
            else
            {
                var n = normal ?? Vector.ZAxis;
                var g = NetTopologySuite.Operation.Buffer.OffsetCurve.GetCurve(Nts.LineString(Approx(curve)), -offset * Math.Sign(n.Z == 0 ? 1 : n.Z), 8, NetTopologySuite.Operation.Buffer.JoinStyle.Mitre, 100);
                if (g.IsEmpty) return null;
                pts = Nts.Pts(g.Coordinates, Approx(curve)[0].Z);
            }
            if (asPolyline) return new Polyline { ControlPoints = pts };
            var pc = new PolyCurve();
            for (int i = 1; i < pts.Count; i++) pc.Curves.Add(new Line { Start = pts[i - 1], End = pts[i] });
            return pc;
        }

        public static Line Offset(this Line line, double offset, Vector normal = null, bool tangentExtensions = false, double tolerance = Tolerance.Distance, double angleTolerance = Tolerance.Angle)
        {
            var v = Unit(Cross(Query.Direction(line), normal ?? Vector.ZAxis)) * offset;
            return new Line { Start = line.Start + v, End = line.End + v };
        }

        public static PolyCurve Offset(this PolyCurve curve, double offset, Vector normal, bool tangentExtensions = false) => IOffset(curve, offset, normal, tangentExtensions) as PolyCurve;
    }
}
