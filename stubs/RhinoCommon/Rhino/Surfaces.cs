// Stand-in for Rhino (RhinoCommon): planar breps with outer and inner loops, extrusions, meshes and
// the computations the QuaveNex code relies on, written for this project (triangulation by
// NetTopologySuite).
using NetTopologySuite.Geometries;
using NetTopologySuite.Triangulate.Polygon;
using Rhino.DocObjects;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public abstract class Surface : GeometryBase
    {
        public bool IsPlanar() => Planar;
        internal abstract bool Planar { get; }
    }

    /// <summary>The one face of a planar brep.</summary>
    internal class PlaneFace : Surface
    {
        internal Plane Pl;
        internal override bool Planar => true;
        internal override IEnumerable<List<Point3d>> PointLists() { yield return new List<Point3d> { Pl.O }; }
        internal override GeometryBase Dup() => new PlaneFace { Pl = Pl };
    }

    /// <summary>A planar face bounded by an outer loop (first) and holes.</summary>
    public class Brep : GeometryBase
    {
        internal List<Curve> L = new();
        internal Plane Pl;
        internal Brep() { }
        internal override ObjectType Kind => ObjectType.Brep;
        public BrepLoopList Loops => new BrepLoopList(L.Select(c => new BrepLoop(c)));
        public BrepSurfaceList Surfaces => new BrepSurfaceList(new PlaneFace { Pl = Pl });
        internal override IEnumerable<List<Point3d>> PointLists() => L.SelectMany(c => c.PointLists());
        internal override GeometryBase Dup() => new Brep { L = L.Select(c => c.Copy()).ToList(), Pl = Pl };

        public static Brep[] CreatePlanarBreps(Curve inputLoop, double tolerance) => CreatePlanarBreps(new[] { inputLoop }, tolerance);

        /// <summary>
        /// One brep per outer region: closed planar curves, largest first, become holes of the
        /// coplanar brep whose outer loop holds them (and no hole of it does), else outer loops.
        /// Null when none can be built, as in Rhino.
        /// </summary>
        public static Brep[] CreatePlanarBreps(IEnumerable<Curve> inputLoops, double tolerance)
        {
            var breps = new List<Brep>();
            var loops = inputLoops.Where(c => c != null && c.IsClosed && c.TryGetPlane(out _))
                .Select(c => { c.TryGetPlane(out var pl); return (c, pl); }).OrderByDescending(x => Math.Abs(Area(x.c, x.pl).a));
            foreach (var (c, pl) in loops)
            {
                var p = c.PointAtStart;
                var host = breps.FirstOrDefault(b => Math.Abs(b.Pl.Z.Dot(pl.Z)) > 1 - 1e-9 && Math.Abs(b.Pl.Dist(p)) <= Math.Max(tolerance, 1e-6)
                    && Inside(b.L[0], b.Pl, p) && !b.L.Skip(1).Any(h => Inside(h, b.Pl, p)));
                if (host != null) host.L.Add(c.Copy());
                else breps.Add(new Brep { L = new() { c.Copy() }, Pl = pl });
            }
            return breps.Count == 0 ? null : breps.ToArray();
        }

        internal static List<(double u, double v)> Uv(Curve c, Plane pl) => Curve.Distinct(c.Sample()).Select(pl.Uv).ToList();

        /// <summary>Signed area and area centroid of a closed curve in the plane's coordinates.</summary>
        internal static (double a, double u, double v) Area(Curve c, Plane pl)
        {
            var q = Uv(c, pl);
            double a = 0, u = 0, v = 0;
            for (int i = 0; i < q.Count; i++)
            {
                var (p, n) = (q[i], q[(i + 1) % q.Count]);
                var x = p.u * n.v - n.u * p.v;
                a += x / 2; u += (p.u + n.u) * x / 6; v += (p.v + n.v) * x / 6;
            }
            return (a, u / a, v / a);
        }

        static bool Inside(Curve c, Plane pl, Point3d p)
        {
            var q = Uv(c, pl);
            var (x, y) = pl.Uv(p);
            bool r = false;
            for (int i = 0, j = q.Count - 1; i < q.Count; j = i++)
                if ((q[i].v > y) != (q[j].v > y) && x < (q[j].u - q[i].u) * (y - q[i].v) / (q[j].v - q[i].v) + q[i].u) r = !r;
            return r;
        }

        /// <summary>Triangles (as index triples into pts, counter-clockwise in the plane) of the loops.</summary>
        internal static List<int[]> Triangulate(List<List<(double u, double v)>> loops, List<Point3d> pts, Plane pl)
        {
            var f = new GeometryFactory();
            var index = new Dictionary<(double, double), int>();
            LinearRing Ring(List<(double u, double v)> l)
            {
                foreach (var q in l) if (index.TryAdd(q, pts.Count)) pts.Add(pl.At(q.u, q.v));
                return f.CreateLinearRing(l.Append(l[0]).Select(q => new Coordinate(q.u, q.v)).ToArray());
            }
            var poly = f.CreatePolygon(Ring(loops[0]), loops.Skip(1).Select(Ring).ToArray());
            var tris = new List<int[]>();
            var g = ConstrainedDelaunayTriangulator.Triangulate(poly);
            for (int i = 0; i < g.NumGeometries; i++)
            {
                var c = g.GetGeometryN(i).Coordinates;
                var t = new[] { index[(c[0].X, c[0].Y)], index[(c[1].X, c[1].Y)], index[(c[2].X, c[2].Y)] };
                if ((c[1].X - c[0].X) * (c[2].Y - c[0].Y) - (c[2].X - c[0].X) * (c[1].Y - c[0].Y) < 0) (t[1], t[2]) = (t[2], t[1]);
                tris.Add(t);
            }
            return tris;
        }
    }

    public class BrepLoop
    {
        readonly Curve c;
        internal BrepLoop(Curve curve) => c = curve;
        public Curve To3dCurve() => c.Copy();
    }

    /// <summary>A profile curve in a plane swept along that plane's normal, capped when closed.</summary>
    public class Extrusion : Surface
    {
        internal Curve Profile;
        internal List<Point3d> Path; // start and end of the sweep
        internal bool Cap;
        internal Extrusion() { }
        internal override ObjectType Kind => ObjectType.Extrusion;
        /// <summary>
        /// Always false here, even for a straight-line profile whose sweep is a flat strip, which
        /// RhinoCommon's IsPlanar reports as planar.
        /// </summary>
        internal override bool Planar => false;
        internal Vector3d Dir => Path[1].Sub(Path[0]);

        /// <summary>The curve projected onto the plane, swept by height along its normal; null if not planar.</summary>
        public static Extrusion Create(Curve planarCurve, Plane plane, double height, bool cap)
        {
            if (planarCurve == null || !planarCurve.TryGetPlane(out _)) return null;
            var prof = planarCurve.Copy();
            foreach (var l in prof.PointLists())
                for (int i = 0; i < l.Count; i++) l[i] = l[i].Add(plane.Z, -plane.Dist(l[i]));
            return new Extrusion { Profile = prof, Path = new() { plane.O, plane.O.Add(plane.Z, height) }, Cap = cap && prof.IsClosed };
        }
        internal override IEnumerable<List<Point3d>> PointLists() => Profile.PointLists().Append(Path);
        internal override IEnumerable<Point3d> BoxPoints() => Profile.PointLists().SelectMany(l => l).SelectMany(p => new[] { p, p.Add(Dir) });
        internal override GeometryBase Dup() => new Extrusion { Profile = Profile.Copy(), Path = Path.ToList(), Cap = Cap };
    }

    public class MeshingParameters
    {
        public MeshingParameters() { }
        /// <summary>Meshes of closed objects here always come out closed (shared vertices).</summary>
        public bool ClosedObjectPostProcess { get; set; }
    }

    public class Mesh : GeometryBase
    {
        public Mesh() { }
        public MeshVertexList Vertices { get; } = new MeshVertexList();
        public MeshFaceList Faces { get; } = new MeshFaceList();
        internal override ObjectType Kind => ObjectType.Mesh;
        internal override IEnumerable<List<Point3d>> PointLists() { yield return Vertices.L; }
        internal override GeometryBase Dup() { var m = new Mesh(); m.Append(this); return m; }
        public Mesh DuplicateMesh() => (Mesh)Dup();

        IEnumerable<Point3d[]> Triangles() => Faces.L.SelectMany(f => f.C == f.D
            ? new[] { new[] { f.A, f.B, f.C } } : new[] { new[] { f.A, f.B, f.C }, new[] { f.A, f.C, f.D } })
            .Select(t => t.Select(i => Vertices.L[i]).ToArray());

        public void Append(Mesh other)
        {
            int o = Vertices.L.Count;
            Vertices.L.AddRange(other.Vertices.L);
            Faces.L.AddRange(other.Faces.L.Select(f => new MeshFace(f.A + o, f.B + o, f.C + o, f.D + o)));
        }

        /// <summary>
        /// On a mesh with no faces, MinBy has nothing to compare and throws
        /// InvalidOperationException here, where RhinoCommon returns Point3d.Unset.
        /// </summary>
        public Point3d ClosestPoint(Point3d testPoint) => Triangles().Select(t => Closest(t, testPoint)).MinBy(q => q.DistanceTo(testPoint));

        // Closest point on a triangle: the projection when inside, else the nearest edge point.
        static Point3d Closest(Point3d[] t, Point3d p)
        {
            var n = t[1].Sub(t[0]).Cross(t[2].Sub(t[0]));
            if (n.Len > 0)
            {
                var q = p.Add(n, -p.Sub(t[0]).Dot(n) / n.Dot(n));
                if (Enumerable.Range(0, 3).All(i => t[(i + 1) % 3].Sub(t[i]).Cross(q.Sub(t[i])).Dot(n) >= 0)) return q;
            }
            return Enumerable.Range(0, 3).Select(i => OnSegment(t[i], t[(i + 1) % 3], p)).MinBy(q => q.DistanceTo(p));
        }

        internal static Point3d OnSegment(Point3d a, Point3d b, Point3d p)
        {
            var d = b.Sub(a);
            var l = d.Dot(d);
            return l == 0 ? a : a.Add(d, Math.Clamp(p.Sub(a).Dot(d) / l, 0, 1));
        }

        /// <summary>
        /// Sections by planes normal to start→end, at start and every interval up to end: a face
        /// crossing a plane gives a segment, an edge lying in it gives that edge (faces lying in the
        /// plane give none), and the segments are joined into polylines.
        /// </summary>
        public static Curve[] CreateContourCurves(Mesh meshToContour, Point3d contourStart, Point3d contourEnd, double interval)
        {
            var axis = contourEnd.Sub(contourStart);
            var len = axis.Len;
            var result = new List<Curve>();
            for (int k = 0; k * interval <= len * (1 + 1e-12) + 1e-12; k++)
            {
                var pl = new Plane(contourStart.Add(axis.Unit, k * interval), axis);
                var segs = new List<Curve>();
                foreach (var t in meshToContour.Triangles())
                {
                    var d = t.Select(p => pl.Dist(p)).Select(x => Math.Abs(x) < 1e-9 ? 0 : x).ToArray();
                    if (d.All(x => x == 0)) continue;
                    var pts = new List<Point3d>();
                    for (int i = 0; i < 3; i++)
                    {
                        int j = (i + 1) % 3;
                        if (d[i] == 0) pts.Add(t[i]);
                        else if (d[i] * d[j] < 0) pts.Add(t[i].Lerp(t[j], d[i] / (d[i] - d[j])));
                    }
                    if (pts.Count == 2 && !pts[0].Same(pts[1]) && !segs.Any(s => Same(s, pts)))
                        segs.Add(new PolylineCurve(pts));
                }
                result.AddRange(Curve.JoinCurves(segs, 1e-6));
            }
            return result.ToArray();
        }

        static bool Same(Curve s, List<Point3d> q)
        {
            var p = ((PolylineCurve)s).P;
            return (p[0].Same(q[0]) && p[1].Same(q[1])) || (p[0].Same(q[1]) && p[1].Same(q[0]));
        }

        /// <summary>One mesh per face: the planar face triangulated with its holes.</summary>
        public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters)
        {
            var m = new Mesh();
            var loops = brep.L.Select(c => Brep.Uv(c, brep.Pl)).ToList();
            foreach (var t in Brep.Triangulate(loops, m.Vertices.L, brep.Pl)) m.Faces.L.Add(new MeshFace(t[0], t[1], t[2]));
            return new[] { m };
        }

        /// <summary>A closed mesh of a capped extrusion: side quads and triangulated caps, normals outward.</summary>
        public static Mesh CreateFromExtrusion(Extrusion extrusion, MeshingParameters meshingParameters)
        {
            var m = new Mesh();
            var dir = extrusion.Dir;
            var pl = new Plane(extrusion.Profile.PointAtStart, dir);
            var ring = Curve.Distinct(extrusion.Profile.Sample());
            if (extrusion.Profile.IsClosed && Brep.Area(new PolylineCurve(ring), pl).a < 0) ring.Reverse();
            var uv = ring.Select(pl.Uv).ToList();
            var caps = extrusion.Cap ? Brep.Triangulate(new() { uv }, m.Vertices.L, pl) : new List<int[]>();
            if (!extrusion.Cap) m.Vertices.L.AddRange(ring);
            int n = ring.Count;
            m.Vertices.L.AddRange(m.Vertices.L.Select(p => p.Add(dir)).ToList());
            for (int i = 0; i < n - (extrusion.Profile.IsClosed ? 0 : 1); i++)
            {
                int j = (i + 1) % n;
                m.Faces.L.Add(new MeshFace(i, j, n + j, n + i));
            }
            foreach (var t in caps)
            {
                m.Faces.L.Add(new MeshFace(t[0], t[2], t[1]));
                m.Faces.L.Add(new MeshFace(n + t[0], n + t[1], n + t[2]));
            }
            return m;
        }
    }

    public class AreaMassProperties
    {
        public Point3d Centroid { get; private set; }

        /// <summary>Area centroid of the planar face: the outer loop's area less its holes'.</summary>
        public static AreaMassProperties Compute(Brep brep)
        {
            double a = 0, u = 0, v = 0;
            for (int i = 0; i < brep.L.Count; i++)
            {
                var r = Brep.Area(brep.L[i], brep.Pl);
                var w = (i == 0 ? 1 : -1) * Math.Abs(r.a);
                a += w; u += w * r.u; v += w * r.v;
            }
            return new AreaMassProperties { Centroid = brep.Pl.At(u / a, v / a) };
        }
    }
}

namespace Rhino.Geometry.Collections
{
    public class MeshVertexList
    {
        internal List<Point3d> L = new();
        public void AddVertices(IEnumerable<Point3d> vertices) => L.AddRange(vertices);
        public Point3d[] ToPoint3dArray() => L.ToArray();
    }

    public class MeshFaceList : IEnumerable<MeshFace>
    {
        internal List<MeshFace> L = new();
        public void AddFaces(IEnumerable<MeshFace> faces) => L.AddRange(faces);
        public IEnumerator<MeshFace> GetEnumerator() => L.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BrepLoopList : IEnumerable<BrepLoop>
    {
        readonly List<BrepLoop> l;
        internal BrepLoopList(IEnumerable<BrepLoop> loops) => l = loops.ToList();
        public IEnumerator<BrepLoop> GetEnumerator() => l.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BrepSurfaceList
    {
        readonly Surface[] s;
        internal BrepSurfaceList(params Surface[] surfaces) => s = surfaces;
        public Surface this[int index] => s[index];
    }
}

namespace Rhino.Geometry.Intersect
{
    /// <summary>
    /// Only Count is kept here; RhinoCommon's CurveIntersections also lists each intersection event
    /// with its points and parameters.
    /// </summary>
    public class CurveIntersections
    {
        internal CurveIntersections(int count) => Count = count;
        public int Count { get; }
    }

    public static class Intersection
    {
        /// <summary>
        /// Self-intersections of the curve's polyline form: non-adjacent segments that come within
        /// tolerance, and adjacent ones that fold back onto each other.
        /// </summary>
        public static CurveIntersections CurveSelf(Curve curve, double tolerance)
        {
            var s = curve.Sample();
            var p = new List<Point3d>();
            foreach (var q in s) if (p.Count == 0 || !p[^1].Same(q)) p.Add(q);
            int n = p.Count - 1, count = 0;
            bool closed = curve.IsClosed;
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    bool adj = j == i + 1 || (closed && i == 0 && j == n - 1);
                    if (!adj) count += SegDist(p[i], p[i + 1], p[j], p[j + 1]) <= tolerance ? 1 : 0;
                    else
                    {
                        var (a, b) = j == i + 1 ? (p[i].Sub(p[i + 1]), p[j + 1].Sub(p[j])) : (p[1].Sub(p[0]), p[n - 1].Sub(p[n]));
                        count += a.Cross(b).Len <= 1e-12 * a.Len * b.Len && a.Dot(b) > 0 ? 1 : 0;
                    }
                }
            return new CurveIntersections(count);
        }

        // Distance between segments ab and cd (closest points by clamped line parameters).
        static double SegDist(Point3d a, Point3d b, Point3d c, Point3d d)
        {
            Vector3d u = b.Sub(a), v = d.Sub(c), w = a.Sub(c);
            double uu = u.Dot(u), uv = u.Dot(v), vv = v.Dot(v), uw = u.Dot(w), vw = v.Dot(w), den = uu * vv - uv * uv;
            double s = den > 1e-15 * uu * vv ? Math.Clamp((uv * vw - vv * uw) / den, 0, 1) : 0;
            double t = Math.Clamp((uv * s + vw) / vv, 0, 1);
            s = Math.Clamp((uv * t - uw) / uu, 0, 1);
            return a.Add(u, s).DistanceTo(c.Add(v, t));
        }
    }
}
