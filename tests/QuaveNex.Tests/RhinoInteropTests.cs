using System.Collections.Generic;
using System.Linq;
using QuaveNex.RhinoBhomInterop;
using Rhino.Geometry;
using Xunit;
using G = BH.oM.Geometry;

namespace QuaveNex.Tests
{
    public class RhinoInteropTests
    {
        static Point3d P(double x, double y) => new Point3d(x, y, 0);

        [Fact]
        public void CurvesAndParcelOutlineGoToBHoMAndBack()
        {
            // An open polyline stays a polyline both ways.
            var open = new PolylineCurve(new[] { P(0, 0), P(4, 0), P(4, 3) }).ToBHoM2DegreeCrv();
            Assert.IsType<G.Polyline>(open);
            Assert.True(open.ToRhino().TryGetPolyline(out var back));
            Assert.Equal(new[] { 0, 4, 4.0 }, back.Select(p => p.X));

            // An arc keeps start, middle and end.
            var arc = Assert.IsType<G.Arc>(new Arc(P(1, 0), P(0, 1), P(-1, 0)).ToNurbsCurve().ToBHoM2DegreeCrv());
            Assert.Equal(1, arc.Mid.Y, 9);
            Assert.True(arc.ToRhino().TryGetArc(out var rArc));
            Assert.Equal(-1, rArc.EndPoint.X, 9);
            Assert.Equal(1, rArc.MidPoint.Y, 9);

            // A closed polyline becomes a polygon and comes back closed.
            var square = new List<Point3d> { P(0, 0), P(10, 0), P(10, 10), P(0, 10), P(0, 0) };
            var polygon = Assert.IsType<G.Polygon>(new PolylineCurve(square).ToBHoM2DegreeCrv());
            Assert.Equal(4, polygon.Vertices.Count);
            Assert.True(polygon.ToRhino().IsClosed);

            // A parcel with a hole: the outline is the outer loop.
            var hole = new G.Polygon(new[] { P(2, 2), P(4, 2), P(4, 4), P(2, 4) }.Select(p => p.ToBHoM()).ToList());
            var brep = new G.PlanarSurface(polygon, new List<G.ICurve> { hole }).ToRhino();
            var outline = Assert.IsType<G.Polygon>(brep.ToBHoMXYOutline());
            Assert.Equal(new[] { 0, 10.0 }, outline.Vertices.Select(p => p.X).Distinct().OrderBy(x => x));

            // A vertical face has no XY outline.
            var wall = Brep.CreatePlanarBreps(new PolylineCurve(new[] { P(0, 0), P(5, 0), new Point3d(5, 0, 3), new Point3d(0, 0, 3), P(0, 0) }), 1e-5).First();
            Assert.Null(wall.ToBHoMXYOutline());
        }
    }
}
