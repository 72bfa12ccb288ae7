// Replacement for BHoM: internal geometry kernel of the engine (own code). Curves are reduced to primitives
// (Line, Arc, Circle); intersections and containment are worked in plan (XY), as the site model is planar.
using BH.oM.Geometry;

namespace BH.Engine.Geometry
{
    internal static class K
    {
        public const double ArcStep = Math.PI / 72; // 2.5° chords where arcs become polylines

        public static double Dot(Vector a, Vector b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static Vector Cross(Vector a, Vector b) => new Vector { X = a.Y * b.Z - a.Z * b.Y, Y = a.Z * b.X - a.X * b.Z, Z = a.X * b.Y - a.Y * b.X };
        public static double Len(Vector a) => Math.Sqrt(Dot(a, a));
        public static Vector Unit(Vector a) { double l = Len(a); return l == 0 ? new Vector() : a / l; }
        public static double D(Point a, Point b) => Len(a - b);
        public static Point Lerp(Point a, Point b, double t) => a + (b - a) * t;
        public static Point Copy(Point p) => new Point { X = p.X, Y = p.Y, Z = p.Z };

        // ---- primitives ----
        public static List<ICurve> Prims(ICurve c)
        {
            switch (c)
            {
                case Line or Arc or Circle: return new List<ICurve> { c };
                case Polyline pl: return Segs(pl.ControlPoints);
                case Polygon pg: return Segs(pg.Vertices.Count == 0 ? pg.Vertices : pg.Vertices.Append(pg.Vertices[0]).ToList());
                case PolyCurve pc: return pc.Curves.SelectMany(Prims).ToList();
                case BoundaryCurve bc: return bc.Curves.SelectMany(Prims).ToList();
                case NurbsCurve nc: return Segs(nc.ControlPoints);
                default: return new List<ICurve>();
            }
        }

        static List<ICurve> Segs(List<Point> pts)
        {
            var r = new List<ICurve>();
            for (int i = 1; i < pts.Count; i++) if (D(pts[i - 1], pts[i]) > 0) r.Add(new Line { Start = pts[i - 1], End = pts[i] });
            return r;
        }

        public readonly record struct ArcD(Point C, Vector N, double R, Vector X, Vector Y, double Sweep);

        public static ArcD AD(ICurve c)
        {
            if (c is Circle ci)
            {
                var n = Unit(ci.Normal ?? Vector.ZAxis);
                var x = Math.Abs(n.Z) > 0.9 ? Unit(Cross(new Vector { Y = 1 }, n)) : Unit(Cross(Vector.ZAxis, n));
                return new ArcD(ci.Centre, n, ci.Radius, x, Cross(n, x), 2 * Math.PI);
            }
            var a = (Arc)c;
            Vector u = a.Start - a.End, v = a.Mid - a.End, w = Cross(u, v);
            double w2 = Dot(w, w);
            var ctr = a.End + Cross(v * Dot(u, u) - u * Dot(v, v), w) / (2 * w2);
            var nn = Unit(Cross(a.Mid - a.Start, a.End - a.Mid));
            var xx = Unit(a.Start - ctr);
            var yy = Cross(nn, xx);
            double sw = Ang(a.End - ctr, xx, yy);
            if (sw < 1e-12) sw = 2 * Math.PI;
            return new ArcD(ctr, nn, Len(a.Start - ctr), xx, yy, sw);
        }

        static double Ang(Vector v, Vector x, Vector y) { double t = Math.Atan2(Dot(v, y), Dot(v, x)); return t < 0 ? t + 2 * Math.PI : t; }
        static Point ArcPt(ArcD d, double ang) => d.C + d.X * (d.R * Math.Cos(ang)) + d.Y * (d.R * Math.Sin(ang));

        public static double PLen(ICurve p) => p is Line l ? D(l.Start, l.End) : AD(p).R * AD(p).Sweep;

        public static Point At(ICurve p, double t)
        {
            if (p is Line l) return Lerp(l.Start, l.End, t);
            var d = AD(p);
            return ArcPt(d, d.Sweep * t);
        }

        public static Vector Tan(ICurve p, double t)
        {
            if (p is Line l) return Unit(l.End - l.Start);
            var d = AD(p); double a = d.Sweep * t;
            return Unit(d.Y * Math.Cos(a) - d.X * Math.Sin(a));
        }

        /// <summary>Parameter (0..1) of the point of the primitive closest to p.</summary>
        public static double ParamOf(ICurve p, Point q)
        {
            if (p is Line l)
            {
                var v = l.End - l.Start; double l2 = Dot(v, v);
                return l2 == 0 ? 0 : Math.Clamp(Dot(q - l.Start, v) / l2, 0, 1);
            }
            var d = AD(p);
            var r = q - d.C; r = r - d.N * Dot(r, d.N);
            if (Len(r) == 0) return 0;
            double a = Ang(r, d.X, d.Y);
            if (a <= d.Sweep) return a / d.Sweep;
            return (2 * Math.PI - a) < (a - d.Sweep) ? 0 : 1;
        }

        public static double Dist(ICurve p, Point q) => D(At(p, ParamOf(p, q)), q);

        /// <summary>Sub-piece of a primitive between two parameters (Line or 3-point Arc).</summary>
        public static ICurve Sub(ICurve p, double t0, double t1)
        {
            if (p is Line l) return new Line { Start = At(l, t0), End = At(l, t1) };
            return new Arc { Start = At(p, t0), Mid = At(p, (t0 + t1) / 2), End = At(p, t1) };
        }

        public static List<Point> Sample(ICurve p)
        {
            if (p is Line l) return new List<Point> { l.Start, l.End };
            var d = AD(p);
            int n = Math.Max(2, (int)Math.Ceiling(d.Sweep / ArcStep));
            return Enumerable.Range(0, n + 1).Select(i => ArcPt(d, d.Sweep * i / n)).ToList();
        }

        /// <summary>Polyline approximation of a whole curve (arcs as fine chords).</summary>
        public static List<Point> Approx(ICurve c)
        {
            var r = new List<Point>();
            foreach (var p in Prims(c))
                foreach (var q in Sample(p))
                    if (r.Count == 0 || D(r[^1], q) > 1e-12) r.Add(q);
            return r;
        }

        // ---- composite curves by length ----
        public static (ICurve prim, double t) Locate(ICurve c, double length)
        {
            var ps = Prims(c);
            if (ps.Count == 0) return (null, 0);
            foreach (var p in ps)
            {
                double l = PLen(p);
                if (length <= l) return (p, l == 0 ? 0 : Math.Max(0, length) / l);
                length -= l;
            }
            return (ps[^1], 1);
        }

        public static double Length(ICurve c) => Prims(c).Sum(PLen);

        public static double ParamAt(ICurve c, Point q)
        {
            double best = double.MaxValue, acc = 0, res = 0, total = Length(c);
            foreach (var p in Prims(c))
            {
                double t = ParamOf(p, q), d = D(At(p, t), q), l = PLen(p);
                if (d < best - 1e-12) { best = d; res = acc + t * l; }
                acc += l;
            }
            return total == 0 ? 0 : res / total;
        }

        // ---- plan (XY) intersections ----
        static double Cr(double ax, double ay, double bx, double by) => ax * by - ay * bx;

        public static List<Point> Inter(ICurve a, ICurve b, double tol)
        {
            var r = new List<Point>();
            if (a is Line la && b is Line lb) LL(la, lb, tol, r, false);
            else if (a is Line l1) LA(l1, b, tol, r, true);
            else if (b is Line l2) LA(l2, a, tol, r, false);
            else AA(a, b, tol, r);
            return r;
        }

        static void Add(List<Point> r, Point p, double tol) { if (!r.Any(q => D(q, p) <= tol)) r.Add(p); }

        public static void LL(Line a, Line b, double tol, List<Point> r, bool infinite)
        {
            double dx = a.End.X - a.Start.X, dy = a.End.Y - a.Start.Y, ex = b.End.X - b.Start.X, ey = b.End.Y - b.Start.Y;
            double den = Cr(dx, dy, ex, ey), la = Math.Sqrt(dx * dx + dy * dy), lb = Math.Sqrt(ex * ex + ey * ey);
            if (la == 0 || lb == 0) return;
            double fx = b.Start.X - a.Start.X, fy = b.Start.Y - a.Start.Y;
            if (Math.Abs(den) <= 1e-12 * la * lb || Math.Abs(den) / (la * lb) < 1e-9)
            {
                if (infinite || Math.Abs(Cr(dx, dy, fx, fy)) / la > tol) return; // parallel apart
                foreach (var p in new[] { a.Start, a.End }) if (Dist(b, Flat(p, b)) <= tol) Add(r, p, tol);
                foreach (var p in new[] { b.Start, b.End }) if (Dist(a, Flat(p, a)) <= tol) Add(r, At(a, ParamOf(a, p)), tol);
                return;
            }
            double t = Cr(fx, fy, ex, ey) / den, u = Cr(fx, fy, dx, dy) / den;
            if (infinite || (t >= -tol / la && t <= 1 + tol / la && u >= -tol / lb && u <= 1 + tol / lb))
                Add(r, infinite ? Lerp(a.Start, a.End, t) : Lerp(a.Start, a.End, Math.Clamp(t, 0, 1)), tol);
        }

        static Point Flat(Point p, ICurve onto) => new Point { X = p.X, Y = p.Y, Z = At(onto, 0).Z };

        static void LA(Line l, ICurve arc, double tol, List<Point> r, bool lineFirst)
        {
            var d = AD(arc);
            double dx = l.End.X - l.Start.X, dy = l.End.Y - l.Start.Y, fx = l.Start.X - d.C.X, fy = l.Start.Y - d.C.Y;
            double A = dx * dx + dy * dy, B = 2 * (fx * dx + fy * dy), C = fx * fx + fy * fy - d.R * d.R;
            if (A == 0) return;
            double disc = B * B - 4 * A * C, len = Math.Sqrt(A);
            var ts = new List<double>();
            if (disc < 0)
            {   // tangent within tolerance
                double t = -B / (2 * A);
                if (Math.Abs(Math.Sqrt((fx + t * dx) * (fx + t * dx) + (fy + t * dy) * (fy + t * dy)) - d.R) <= tol) ts.Add(t);
            }
            else { double s = Math.Sqrt(disc); ts.Add((-B - s) / (2 * A)); ts.Add((-B + s) / (2 * A)); }
            foreach (var t in ts)
            {
                if (t < -tol / len || t > 1 + tol / len) continue;
                var p = Lerp(l.Start, l.End, Math.Clamp(t, 0, 1));
                var q = At(arc, ParamOf(arc, p));
                if (Math.Sqrt((p.X - q.X) * (p.X - q.X) + (p.Y - q.Y) * (p.Y - q.Y)) <= tol) Add(r, lineFirst ? p : q, tol);
            }
        }

        static void AA(ICurve a, ICurve b, double tol, List<Point> r)
        {
            var da = AD(a); var db = AD(b);
            double dx = db.C.X - da.C.X, dy = db.C.Y - da.C.Y, dd = Math.Sqrt(dx * dx + dy * dy);
            var cands = new List<Point>();
            if (dd <= tol && Math.Abs(da.R - db.R) <= tol)
            {   // same circle: ends of the overlap
                foreach (var p in Sample(a).Take(1).Concat(Sample(a).TakeLast(1)).Concat(Sample(b).Take(1)).Concat(Sample(b).TakeLast(1))) cands.Add(p);
            }
            else if (dd > 0 && dd <= da.R + db.R + tol && dd >= Math.Abs(da.R - db.R) - tol)
            {
                double x = (dd * dd + da.R * da.R - db.R * db.R) / (2 * dd), h = Math.Sqrt(Math.Max(0, da.R * da.R - x * x));
                double mx = da.C.X + dx * x / dd, my = da.C.Y + dy * x / dd;
                cands.Add(new Point { X = mx + h * dy / dd, Y = my - h * dx / dd, Z = da.C.Z });
                cands.Add(new Point { X = mx - h * dy / dd, Y = my + h * dx / dd, Z = da.C.Z });
            }
            foreach (var p in cands)
                if (Dist(a, Flat(p, a)) <= tol && Dist(b, Flat(p, b)) <= tol) Add(r, At(a, ParamOf(a, p)), tol);
        }

        public static List<Point> Inters(ICurve a, ICurve b, double tol)
        {
            var r = new List<Point>();
            var pb = Prims(b);
            foreach (var x in Prims(a)) foreach (var y in pb) foreach (var p in Inter(x, y, tol)) Add(r, p, tol);
            return r;
        }

        // ---- plan containment ----
        public static bool InRing(List<Point> ring, Point p)
        {
            bool inside = false;
            for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
                if ((ring[i].Y > p.Y) != (ring[j].Y > p.Y) && p.X < (ring[j].X - ring[i].X) * (p.Y - ring[i].Y) / (ring[j].Y - ring[i].Y) + ring[i].X)
                    inside = !inside;
            return inside;
        }

        public static double PlanDist(ICurve c, Point p) => Prims(c).Select(q => Dist(q, Flat(p, q))).DefaultIfEmpty(double.MaxValue).Min();

        /// <summary>1 inside, 0 on the curve, -1 outside.</summary>
        public static int Side(ICurve closed, List<Point> ring, Point p, double tol) => PlanDist(closed, p) <= tol ? 0 : InRing(ring, p) ? 1 : -1;

        // ---- plane of a curve ----
        public static Vector Newell(List<Point> pts)
        {
            var n = new Vector();
            for (int i = 0; i < pts.Count; i++)
            {
                Point a = pts[i], b = pts[(i + 1) % pts.Count];
                n.X += (a.Y - b.Y) * (a.Z + b.Z); n.Y += (a.Z - b.Z) * (a.X + b.X); n.Z += (a.X - b.X) * (a.Y + b.Y);
            }
            return n;
        }

        public static double SignedPlanArea(List<Point> pts)
        {
            double s = 0;
            for (int i = 0; i < pts.Count; i++) { Point a = pts[i], b = pts[(i + 1) % pts.Count]; s += a.X * b.Y - b.X * a.Y; }
            return s / 2;
        }
    }
}
