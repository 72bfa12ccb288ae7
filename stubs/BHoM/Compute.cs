// Replacement for BHoM's BH.Engine.Geometry.Compute / Convert / Triangulation and BH.Engine.Representation
// (own code, written from the callers). Region booleans, buffers, hull and triangulation go to NetTopologySuite.
using BH.oM.Geometry;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Buffer;
using NetTopologySuite.Operation.Overlay;
using NetTopologySuite.Operation.OverlayNG;
using static BH.Engine.Geometry.K;
using NPoint = NetTopologySuite.Geometries.Point;
using NGeometry = NetTopologySuite.Geometries.Geometry;
using NPolygon = NetTopologySuite.Geometries.Polygon;
using Point = BH.oM.Geometry.Point;
using Polygon = BH.oM.Geometry.Polygon;

namespace BH.Engine.Geometry
{
    internal static class Nts
    {
        public static readonly GeometryFactory F = new GeometryFactory();
        public static readonly BufferParameters Mitre = new BufferParameters { JoinStyle = JoinStyle.Mitre, MitreLimit = 100 };

        public static Coordinate C(Point p) => new Coordinate(p.X, p.Y);
        public static LinearRing Ring(List<Point> pts)
        {
            var cs = pts.Select(C).ToList();
            if (cs.Count > 0 && !cs[0].Equals2D(cs[^1])) cs.Add(cs[0].Copy());
            return cs.Count < 4 ? null : F.CreateLinearRing(cs.ToArray());
        }
        public static LineString LineString(List<Point> pts) => F.CreateLineString(pts.Select(C).ToArray());

        /// <summary>Region of a closed curve in plan; self-crossing outlines are cleaned by a zero buffer.</summary>
        public static NGeometry Poly(ICurve c)
        {
            var r = Ring(Approx(c));
            if (r == null) return F.CreatePolygon();
            var g = F.CreatePolygon(r);
            return g.IsValid ? g : g.Buffer(0);
        }

        public static IEnumerable<NPolygon> Polys(NGeometry g) => Enumerable.Range(0, g.NumGeometries).Select(g.GetGeometryN).SelectMany(x => x is NPolygon p ? new[] { p } : x is GeometryCollection ? Polys(x) : Enumerable.Empty<NPolygon>()).Where(p => !p.IsEmpty);

        public static List<Point> Pts(NGeometry g, double z) => Pts(g.Coordinates, z);
        public static List<Point> Pts(Coordinate[] cs, double z) => cs.Select(c => new Point { X = c.X, Y = c.Y, Z = z }).ToList();

        /// <summary>Rotates a closed point loop so it starts at the corner nearest to p.</summary>
        public static List<Point> StartNear(List<Point> loop, Point p)
        {
            var open = loop.Take(loop.Count - 1).ToList();
            if (open.Count == 0 || p == null) return loop;
            int k = open.Select((q, i) => (d: D(q, p), i)).Min().i;
            var r = open.Skip(k).Concat(open.Take(k)).ToList();
            r.Add(r[0]);
            return r;
        }

        /// <summary>Every loop (outer and hole boundaries) as an anticlockwise PolyCurve of lines.</summary>
        public static List<PolyCurve> Loops(NGeometry g, double z)
        {
            var res = new List<PolyCurve>();
            foreach (var p in Polys(g))
                foreach (var ring in new[] { p.ExteriorRing }.Concat(p.InteriorRings))
                {
                    var pts = Pts(ring, z);
                    if (SignedPlanArea(pts) < 0) pts.Reverse();
                    var pc = new PolyCurve();
                    for (int i = 1; i < pts.Count; i++) pc.Curves.Add(new Line { Start = pts[i - 1], End = pts[i] });
                    if (pc.Curves.Count > 2) res.Add(pc);
                }
            return res;
        }

        public static double Z(ICurve c) => Approx(c).FirstOrDefault()?.Z ?? 0;
        public static NGeometry Union(IEnumerable<ICurve> cs)
        {
            var gs = cs.Where(c => c != null && Query.IIsClosed(c)).Select(Poly).ToList();
            return gs.Count == 0 ? null : OverlayNGRobust.Union(gs);
        }
        public static NGeometry Op(NGeometry a, NGeometry b, SpatialFunction f) => OverlayNGRobust.Overlay(a, b, f);
    }

    public static class Compute
    {
        /// <summary>
        /// The tolerance argument is ignored here and in the two boolean methods below, whereas
        /// BHoM's own boolean operations use it.
        /// </summary>
        public static List<PolyCurve> BooleanUnion(IEnumerable<ICurve> regions, double tolerance = Tolerance.Distance)
        {
            var list = regions.ToList();
            var u = Nts.Union(list);
            return u == null ? new List<PolyCurve>() : Nts.Loops(u, Nts.Z(list.FirstOrDefault(c => c != null)));
        }

        public static List<PolyCurve> BooleanDifference(ICurve region, IEnumerable<ICurve> refRegions, double tolerance = Tolerance.Distance)
        {
            var u = Nts.Union(refRegions);
            var a = Nts.Poly(region);
            return Nts.Loops(u == null ? a : Nts.Op(a, u, SpatialFunction.Difference), Nts.Z(region));
        }

        public static List<PolyCurve> BooleanIntersection(ICurve region, ICurve refRegion, double tolerance = Tolerance.Distance) =>
            Nts.Loops(Nts.Op(Nts.Poly(region), Nts.Poly(refRegion), SpatialFunction.Intersection), Nts.Z(region));

        /// <summary>Closed plan convex hull of the points (flattened to z = 0).</summary>
        public static Polyline ConvexHull(List<Point> points)
        {
            var h = Nts.F.CreateMultiPoint(points.Select(p => new NPoint(p.X, p.Y)).ToArray()).ConvexHull();
            var pts = Nts.Pts(h, 0);
            if (pts.Count > 1 && SignedPlanArea(pts) < 0) pts.Reverse();
            return new Polyline { ControlPoints = pts };
        }
    }

    public static class Convert
    {
        public static Polyline IToPolyline(this ICurve curve) => new Polyline { ControlPoints = Approx(curve) };
    }
}

namespace BH.Engine.Geometry.Triangulation
{
    public static class Compute
    {
        /// <summary>Constrained triangulation of the outline minus the holes, in the outline's own plane; triangles turn like the outline.</summary>
        public static List<Polyline> DelaunayTriangulation(Polyline outline, List<Polyline> holes = null)
        {
            var pts = Query.Vertices(outline);
            if (pts.Count < 3) return new List<Polyline>();
            var n = Unit(Newell(pts));
            var o = pts[0];
            var x = Unit(pts.Select(p => p - o).OrderByDescending(Len).First());
            var y = Cross(n, x);
            var known = new Dictionary<(double, double), Point>();
            Coordinate To2(Point p) { var c = new Coordinate(Dot(p - o, x), Dot(p - o, y)); known[(c.X, c.Y)] = p; return c; }
            LinearRing R(Polyline pl) => Nts.F.CreateLinearRing(Query.Vertices(pl).Append(Query.Vertices(pl)[0]).Select(To2).ToArray());
            var poly = Nts.F.CreatePolygon(R(outline), (holes ?? new List<Polyline>()).Where(h => Query.Vertices(h).Count > 2).Select(R).ToArray());
            var tris = NetTopologySuite.Triangulate.Polygon.ConstrainedDelaunayTriangulator.Triangulate(poly);
            var res = new List<Polyline>();
            for (int i = 0; i < tris.NumGeometries; i++)
            {
                var cs = tris.GetGeometryN(i).Coordinates.Take(3).ToList();
                if (Cross(new Vector { X = cs[1].X - cs[0].X, Y = cs[1].Y - cs[0].Y }, new Vector { X = cs[2].X - cs[0].X, Y = cs[2].Y - cs[0].Y }).Z < 0) cs.Reverse();
                var tri = cs.Select(c => known.TryGetValue((c.X, c.Y), out var p) ? p : o + x * c.X + y * c.Y).ToList();
                tri.Add(tri[0]);
                res.Add(new Polyline { ControlPoints = tri });
            }
            return res;
        }
    }
}

namespace BH.Engine.Representation
{
    using BH.oM.Graphics;

    public static class Compute
    {
        /// <summary>Mesh of the extrusion solid: a quad pair per side and, when capped, both caps (bottom facing down).</summary>
        public static RenderMesh RenderMesh(this Extrusion extrusion)
        {
            var loop = BH.Engine.Geometry.Query.Vertices(BH.Engine.Geometry.Convert.IToPolyline(extrusion.Curve));
            var v = extrusion.Direction;
            var mesh = new RenderMesh();
            int Add(Point p) { mesh.Vertices.Add(new RenderPoint { Point = p }); return mesh.Vertices.Count - 1; }
            bool ccw = !BH.Engine.Geometry.Query.IIsClockwise(new Polygon(loop), v);
            var bottom = ccw ? loop : Enumerable.Reverse(loop).ToList();
            var b = bottom.Select(Add).ToList();
            var t = bottom.Select(p => Add(p + v)).ToList();
            for (int i = 0; i < b.Count; i++)
            {
                int j = (i + 1) % b.Count;
                mesh.Faces.Add(new Face { A = b[i], B = b[j], C = t[j], D = t[i] });
            }
            if (extrusion.Capped)
                foreach (var tri in BH.Engine.Geometry.Triangulation.Compute.DelaunayTriangulation(new Polyline { ControlPoints = bottom.Append(bottom[0]).ToList() }))
                {
                    var idx = BH.Engine.Geometry.Query.Vertices(tri).Select(p => bottom.FindIndex(q => q == p)).ToList();
                    if (idx.Any(i => i < 0)) continue;
                    mesh.Faces.Add(new Face { A = b[idx[0]], B = b[idx[2]], C = b[idx[1]] });
                    mesh.Faces.Add(new Face { A = t[idx[0]], B = t[idx[1]], C = t[idx[2]] });
                }
            return mesh;
        }
    }
}
