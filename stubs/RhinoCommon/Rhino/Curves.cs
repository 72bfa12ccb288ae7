// Stand-in for Rhino (RhinoCommon): curves as plain data (polylines, NURBS such as arcs and circles,
// polycurves) with the computations the QuaveNex code relies on, written for this project.
namespace Rhino.Geometry
{
    /// <summary>
    /// GetBoundingBox ignores its accurate argument here, so both values give the box of the
    /// control points; in Rhino, true asks for a tight box around the curve itself.
    /// </summary>
    public abstract class GeometryBase
    {
        /// <summary>The box of the points that define the object (control points for curves).</summary>
        public BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(BoxPoints());
        public bool Transform(Transform xform)
        {
            foreach (var l in PointLists())
                for (int i = 0; i < l.Count; i++) l[i] = xform.Apply(l[i]);
            return true;
        }
        internal abstract IEnumerable<List<Point3d>> PointLists();
        internal virtual IEnumerable<Point3d> BoxPoints() => PointLists().SelectMany(l => l);
        internal abstract GeometryBase Dup();
        internal virtual DocObjects.ObjectType Kind => 0;
    }

    /// <summary>
    /// A point reports ObjectType 0 in this stub, since it keeps the base Kind, unlike Rhino, which
    /// reports ObjectType.Point.
    /// </summary>
    public class Point : GeometryBase
    {
        internal List<Point3d> P = new() { new Point3d() };
        internal Point() { }
        internal override IEnumerable<List<Point3d>> PointLists() { yield return P; }
        internal override GeometryBase Dup() => new Point { P = P.ToList() };
    }

    public abstract class Curve : GeometryBase
    {
        internal override DocObjects.ObjectType Kind => DocObjects.ObjectType.Curve;
        /// <summary>Points along the curve: the vertices of linear parts, fine samples of curved ones.</summary>
        internal abstract List<Point3d> Sample();
        internal abstract Curve Reversed();
        internal virtual bool HasLinearPart => Degree == 1;
        internal Curve Copy() => (Curve)Dup();

        public abstract int Degree { get; }
        public Point3d PointAtStart => Sample()[0];
        public bool IsClosed { get { var s = Sample(); return s.Count > 2 && s[0].Same(s[^1]); } }
        public double GetLength()
        {
            if (TryGetArc(out var a)) return a.R * a.Angle;
            var s = Sample();
            return Enumerable.Range(1, s.Count - 1).Sum(i => s[i].DistanceTo(s[i - 1]));
        }
        public abstract bool SetEndPoint(Point3d point);

        /// <summary>Moves the end onto the start when the gap is within tolerance (any gap when it is 0).</summary>
        public bool MakeClosed(double tolerance)
        {
            if (IsClosed) return true;
            var s = Sample();
            if (s.Count < 3 || (tolerance > 0 && s[0].DistanceTo(s[^1]) > tolerance)) return false;
            return SetEndPoint(s[0]);
        }

        public virtual bool TryGetPolyline(out Polyline polyline)
        {
            polyline = null;
            return false;
        }

        public bool TryGetPlane(out Plane plane)
        {
            var s = Distinct(Sample());
            plane = default;
            if (s.Count < 3) return false;
            var c = new Point3d(s.Average(p => p.X), s.Average(p => p.Y), s.Average(p => p.Z));
            var n = new Vector3d();
            for (int i = 0; i < s.Count; i++) n = n.Plus(s[i].Sub(c).Cross(s[(i + 1) % s.Count].Sub(c)));
            if (n.Len < 1e-12) return false;
            plane = new Plane(c, n);
            var pl = plane;
            return s.All(p => Math.Abs(pl.Dist(p)) <= 1e-6);
        }

        public bool TryGetArc(out Arc arc)
        {
            arc = default;
            if (!FitCircle(out var pl, out var r)) return false;
            var s = Sample();
            if (IsClosed) arc = new Arc(new Plane(pl.O, s[0].Sub(pl.O), pl.Z), r, 2 * Math.PI);
            else arc = new Arc(s[0], s[s.Count / 2], s[^1]);
            return true;
        }

        public bool TryGetCircle(out Circle circle)
        {
            circle = default;
            if (!IsClosed || !FitCircle(out var pl, out var r)) return false;
            circle = new Circle(pl, r);
            return true;
        }

        // A curve with no straight part whose samples all lie on one circle.
        bool FitCircle(out Plane pl, out double r)
        {
            pl = default; r = 0;
            var s = Sample();
            if (HasLinearPart || s.Count < 4) return false;
            var a = new Arc(s[0], s[s.Count / 3], s[2 * s.Count / 3]);
            if (!(a.R > 0) || double.IsInfinity(a.R)) return false;
            var tol = 1e-9 * (1 + a.R + Math.Abs(a.Pl.O.X) + Math.Abs(a.Pl.O.Y) + Math.Abs(a.Pl.O.Z));
            var p0 = a.Pl;
            if (!s.All(p => Math.Abs(p.DistanceTo(p0.O) - a.R) <= tol && Math.Abs(p0.Dist(p)) <= tol)) return false;
            pl = new Plane(p0.O, p0.Z);
            r = a.R;
            return true;
        }

        /// <summary>Joins curves whose ends meet within tolerance into chains, reversing curves as needed.</summary>
        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance)
        {
            var pool = inputCurves.Where(c => c != null).Select(c => c.Copy()).ToList();
            var result = new List<Curve>();
            while (pool.Count > 0)
            {
                var chain = new List<Curve> { pool[0] };
                pool.RemoveAt(0);
                for (bool grown = true; grown && !chain[0].PointAtStart.Same(End(chain[^1]), joinTolerance);)
                {
                    grown = false;
                    foreach (var c in pool)
                    {
                        Curve add = null;
                        if (End(chain[^1]).Same(c.PointAtStart, joinTolerance)) add = c;
                        else if (End(chain[^1]).Same(End(c), joinTolerance)) add = c.Reversed();
                        if (add != null) { chain.Add(add); }
                        else if (chain[0].PointAtStart.Same(End(c), joinTolerance)) chain.Insert(0, c);
                        else if (chain[0].PointAtStart.Same(c.PointAtStart, joinTolerance)) chain.Insert(0, c.Reversed());
                        else continue;
                        pool.Remove(c);
                        grown = true;
                        break;
                    }
                }
                if (chain.Count == 1) { result.Add(chain[0]); continue; }
                var pc = new PolyCurve();
                chain.ForEach(c => pc.S.Add(c));
                result.Add(pc.TryGetPolyline(out var pl) ? new PolylineCurve(pl) : pc);
            }
            return result.ToArray();
        }

        static Point3d End(Curve c) => c.Sample()[^1];

        internal static List<Point3d> Distinct(List<Point3d> s)
        {
            var d = new List<Point3d>();
            foreach (var p in s) if (d.Count == 0 || !d[^1].Same(p)) d.Add(p);
            if (d.Count > 1 && d[0].Same(d[^1])) d.RemoveAt(d.Count - 1);
            return d;
        }

        /// <summary>A clamped NURBS curve with the given points as control points; degree 1 is a polyline.</summary>
        public static Curve CreateControlPointCurve(IEnumerable<Point3d> points, int degree)
        {
            var p = points.ToList();
            var d = Math.Min(degree, p.Count - 1);
            var k = new List<double>();
            for (int i = 0; i <= p.Count + d; i++) k.Add(Math.Clamp(i - d, 0, p.Count - d));
            return new NurbsCurve { P = p, W = p.Select(_ => 1.0).ToList(), K = k, D = d };
        }
    }

    public class PolylineCurve : Curve
    {
        internal List<Point3d> P;
        public PolylineCurve(IEnumerable<Point3d> points) => P = points.ToList();
        public override int Degree => 1;
        internal override List<Point3d> Sample() => P.ToList();
        internal override Curve Reversed() => new PolylineCurve(Enumerable.Reverse(P));
        internal override IEnumerable<List<Point3d>> PointLists() { yield return P; }
        internal override GeometryBase Dup() => new PolylineCurve(P);
        public override bool SetEndPoint(Point3d point) { P[^1] = point; return true; }
        public override bool TryGetPolyline(out Polyline polyline) { polyline = new Polyline(P); return true; }
    }

    public class NurbsCurve : Curve
    {
        internal List<Point3d> P;
        internal List<double> W, K; // weights; full clamped knot vector (count = points + degree + 1)
        internal int D;
        internal NurbsCurve() { }
        public override int Degree => D;

        /// <summary>The rational quadratic form of an arc: one Bezier span per quarter turn at most.</summary>
        internal static NurbsCurve FromArc(Plane pl, double r, double angle)
        {
            int n = (int)Math.Ceiling(angle / (Math.PI / 2) - 1e-9);
            double h = angle / n / 2, w = Math.Cos(h);
            var a = new Arc(pl, r, angle);
            var c = new NurbsCurve { D = 2, P = new() { a.At(0) }, W = new() { 1 }, K = new() { 0, 0, 0 } };
            for (int i = 0; i < n; i++)
            {
                c.P.Add(new Arc(pl, r / w, angle).At(2 * h * i + h));
                c.P.Add(a.At(2 * h * (i + 1)));
                c.W.AddRange(new[] { w, 1 });
                c.K.AddRange(i < n - 1 ? new double[] { i + 1, i + 1 } : new double[] { n, n, n });
            }
            return c;
        }

        internal Point3d At(double t)
        {
            int s = D;
            while (s < P.Count - 1 && t >= K[s + 1]) s++;
            var q = new double[D + 1][];
            for (int j = 0; j <= D; j++)
            {
                var (p, w) = (P[s - D + j], W[s - D + j]);
                q[j] = new[] { p.X * w, p.Y * w, p.Z * w, w };
            }
            for (int r = 1; r <= D; r++)
                for (int j = D; j >= r; j--)
                {
                    int i = s - D + j;
                    double a = (t - K[i]) / (K[i + D - r + 1] - K[i]);
                    for (int c = 0; c < 4; c++) q[j][c] = (1 - a) * q[j - 1][c] + a * q[j][c];
                }
            return new Point3d(q[D][0] / q[D][3], q[D][1] / q[D][3], q[D][2] / q[D][3]);
        }

        internal override List<Point3d> Sample()
        {
            if (D == 1) return P.ToList();
            var s = new List<Point3d>();
            for (int i = D; i < P.Count; i++)
                for (int j = 0; j < 16 && K[i + 1] > K[i]; j++) s.Add(At(K[i] + (K[i + 1] - K[i]) * j / 16));
            s.Add(P[^1]);
            return s;
        }

        internal override Curve Reversed()
        {
            var c = (NurbsCurve)Dup();
            c.P.Reverse(); c.W.Reverse(); c.K.Reverse();
            for (int i = 0; i < c.K.Count; i++) c.K[i] = K[0] + K[^1] - c.K[i];
            return c;
        }
        internal override IEnumerable<List<Point3d>> PointLists() { yield return P; }
        internal override GeometryBase Dup() => new NurbsCurve { P = P.ToList(), W = W.ToList(), K = K.ToList(), D = D };
        public override bool SetEndPoint(Point3d point) { P[^1] = point; return true; }
        public override bool TryGetPolyline(out Polyline polyline)
        {
            polyline = D == 1 ? new Polyline(P) : null;
            return D == 1;
        }
    }

    public class PolyCurve : Curve
    {
        internal List<Curve> S = new();
        public PolyCurve() { }
        public bool Append(Curve curve) { S.Add(curve.Copy()); return true; }
        public Curve[] DuplicateSegments() => S.Select(c => c.Copy()).ToArray();
        public override int Degree => S.Count == 0 ? 0 : S.Max(c => c.Degree);
        internal override bool HasLinearPart => S.Any(c => c.HasLinearPart);
        internal override List<Point3d> Sample()
        {
            var r = new List<Point3d>();
            foreach (var p in S.SelectMany(c => c.Sample())) if (r.Count == 0 || !r[^1].Same(p)) r.Add(p);
            return r;
        }
        internal override Curve Reversed()
        {
            var c = new PolyCurve();
            c.S.AddRange(Enumerable.Reverse(S).Select(s => s.Reversed()));
            return c;
        }
        internal override IEnumerable<List<Point3d>> PointLists() => S.SelectMany(c => c.PointLists());
        internal override GeometryBase Dup() { var c = new PolyCurve(); S.ForEach(s => c.Append(s)); return c; }
        public override bool SetEndPoint(Point3d point) => S.Count > 0 && S[^1].SetEndPoint(point);
        /// <summary>True when every segment is linear; the vertices of all segments in order.</summary>
        public override bool TryGetPolyline(out Polyline polyline)
        {
            polyline = null;
            if (S.Count == 0 || !S.All(c => c.TryGetPolyline(out _))) return false;
            polyline = new Polyline(Sample());
            return true;
        }
    }
}
