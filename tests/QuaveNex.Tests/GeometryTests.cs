/*
 * Tests the planar geometry extensions that parcels, offsets and the building helpers depend on.
 * Each test builds small squares, lines and polygons through the P and Square helpers and the BHoM
 * Create methods. It reads the results back through BHoM Query methods and checks areas, counts,
 * closure and order against values worked by hand. Areas are compared rounded to six places or
 * with a precision of six, so tiny floating differences do not fail a test. The tests share no
 * state.
 */
using BH.oM.Geometry;
using QuaveNex.BHoM.Geometry.Extensions;
using QuaveNex.BHoM.Geometry.Models;
using Xunit;
using Create = BH.Engine.Geometry.Create;
using Query = BH.Engine.Geometry.Query;

namespace QuaveNex.Tests;

/// <summary>The QuaveNex.BHoM.Geometry geometry rules the jobs rest on, through QuaveNex.BHoM.Geometry's own methods.</summary>
public class GeometryTests
{
    /// <summary>
    /// Every point lies in the XY plane at z = 0, so areas below are plain plan areas.
    /// </summary>
    static Point P(double x, double y) => Create.Point(x, y, 0);
    /// <summary>
    /// The corners run counterclockwise from (x0, y0) and the closing edge is implied. The offset
    /// tests below expect a positive distance to grow this winding and a negative one to shrink it.
    /// </summary>
    static Polygon Square(double x0, double y0, double size) => new Polygon(new List<Point> { P(x0, y0), P(x0 + size, y0), P(x0 + size, y0 + size), P(x0, y0 + size) });
    /// <summary>
    /// With no holes given, the params array is empty and the surface has no internal boundaries.
    /// </summary>
    static PlanarSurface Surface(ICurve outline, params ICurve[] holes) => Create.PlanarSurface(outline, holes.ToList());
    static double Area(PlanarSurface s) => Query.Area(s);

    // ---- parcels: splitting and booleans of planar surfaces ----

    [Fact]
    public void SplitByCrossingDividerMakesTwoParcelsAndKeepsTheHoleInItsPiece()
    {
        // A 100 by 100 site with a 20 by 20 hole spanning x 60 to 80, so the hole falls entirely
        // right of the divider at x = 50.
        var site = Surface(Square(0, 0, 100), Square(60, 40, 20));
        // The divider starts and ends outside the site, so it crosses the outline twice.
        var divider = Create.Line(P(50, -10), P(50, 110));

        var parcels = site.Split(new List<ICurve> { divider });

        Assert.Equal(2, parcels.Count);
        // Worked: the left half is 50 × 100 = 5000, and the right half is 5000 − 400 for the hole
        // = 4600. Sorting makes the check independent of the order the pieces come back in.
        Assert.Equal(new[] { 4600.0, 5000.0 }, parcels.Select(p => Math.Round(Area(p), 6)).OrderBy(a => a));
        // The hole is kept exactly once and goes with the piece it lies in.
        Assert.Single(parcels.SelectMany(p => p.InternalBoundaries));
    }

    [Fact]
    public void SplitIgnoresDividersThatStayInsideOrCrossThemselves()
    {
        var site = Surface(Square(0, 0, 100));
        // This diagonal lies wholly inside the site and never reaches the outline.
        var inside = Create.Line(P(20, 20), P(80, 80));
        // The last leg runs from (110, 60) to (90, 40) and crosses y = 50 at x = 100, on top of
        // the first leg, so the polyline crosses itself.
        var zigzag = Create.Polyline(new List<Point> { P(-10, 50), P(110, 50), P(110, 60), P(90, 40) });

        // Neither divider is used, so the site comes back as one parcel.
        Assert.Single(site.Split(new List<ICurve> { inside, zigzag }));
    }

    [Fact]
    public void UnionOfSurfacesRingingAGapGivesOneSurfaceWithTheGapAsHole()
    {
        // Eight 30 by 30 squares ring a 3 by 3 grid and leave the centre square empty. A ninth
        // square at (200, 200) touches none of them.
        var ring = new List<PlanarSurface>
        {
            Surface(Square(0, 0, 30)), Surface(Square(30, 0, 30)), Surface(Square(60, 0, 30)), Surface(Square(60, 30, 30)),
            Surface(Square(60, 60, 30)), Surface(Square(30, 60, 30)), Surface(Square(0, 60, 30)), Surface(Square(0, 30, 30)),
            Surface(Square(200, 200, 10))
        };

        var union = ring.BooleanUnion();

        // Two results are expected: the joined ring and the separate far square.
        Assert.Equal(2, union.Count);
        var big = union.Single(s => s.InternalBoundaries.Count == 1);
        // Worked: the 90 × 90 outer square is 8100, minus the 900 of the empty centre, gives 7200.
        Assert.Equal(8100 - 900, Area(big), 6);
        // A square lying wholly inside another merges into the larger one, giving a single
        // surface.
        Assert.Single(new List<PlanarSurface> { Surface(Square(10, 10, 10)), Surface(Square(0, 0, 50)) }.BooleanUnion());
    }

    [Fact]
    public void DifferenceKeepsEnclosedRemainderAsHoleAndCoveringSubtractorLeavesNothing()
    {
        var site = Surface(Square(0, 0, 100));

        // This subtractor is enclosed by the site, so the remainder keeps it as a hole: 10000 −
        // 400 = 9600.
        var withHole = site.BooleanDifference(new List<ICurve> { Square(40, 40, 20) });
        // This subtractor covers x from 50 to 250 across the full height, leaving the left half of
        // 5000.
        var halved = site.BooleanDifference(new List<ICurve> { Square(50, -50, 200) });
        // This subtractor spans −1 to 101 and covers the whole site, so nothing is left.
        var gone = site.BooleanDifference(new List<ICurve> { Square(-1, -1, 102) });

        Assert.Equal(10000 - 400, Area(withHole.Single()), 6);
        Assert.Equal(5000, Area(halved.Single()), 6);
        Assert.Empty(gone);
    }

    [Fact]
    public void IntersectionOfSurfacesCutsTheHolesOfBoth()
    {
        var a = Surface(Square(0, 0, 100), Square(10, 10, 10));
        var b = Surface(Square(50, 0, 100));

        // The overlap of b (x 50 to 150) and a (x 0 to 100) is 50 × 100 = 5000. The hole of a at x
        // 10 to 20 lies outside it and removes nothing.
        var overlap = b.BooleanIntersection(new List<PlanarSurface> { a });

        Assert.Equal(5000, Area(overlap.Single()), 6);
        // Worked: the overlap here is x 50 to 100 and y 50 to 100, which is 2500. The argument's
        // hole at (60, 60) of size 10 lies inside it, so 2500 − 100 = 2400.
        Assert.Equal(2400, Area(b.BooleanIntersection(new List<PlanarSurface> { Surface(Square(0, 50, 100), Square(60, 60, 10)) }).Single()), 6);
    }

    // ---- offsets keep closed curves closed; centre lines thicken into footprints ----

    [Fact]
    public void OffsetOfClosedCurveStaysClosedGrowingOutwardAndShrinkingInward()
    {
        // The square is turned into a closed polyline so OffsetAndMaintainClosure works on a
        // single closed curve.
        var outline = Square(0, 0, 10).ToClosedPolyline();

        // Offsetting the 10 by 10 square by 1 gives 12 × 12 = 144. Offsetting by −1 gives 8 × 8 =
        // 64.
        var grown = outline.OffsetAndMaintainClosure(1);
        var shrunk = outline.OffsetAndMaintainClosure(-1);
        // A polycurve of two separate squares is offset piece by piece. Each piece is expected
        // back as a Polygon of 6 × 6 = 36.
        var parts = Create.PolyCurve(new ICurve[] { Square(0, 0, 10), Square(20, 0, 10) }).OffsetAndMaintainClosure(-2);

        Assert.True(Query.IIsClosed(grown) && Query.IIsClosed(shrunk));
        Assert.Equal(144, Query.IArea(grown), 6);
        Assert.Equal(64, Query.IArea(shrunk), 6);
        Assert.All(((PolyCurve)parts).Curves, c => Assert.Equal(36, Query.IArea(Assert.IsType<Polygon>(c)), 6));
    }

    [Fact]
    public void ThickenTurnsCentreLineIntoClosedFootprintAndClosedOutlineIntoBothRings()
    {
        var line = Create.Line(P(0, 0), P(20, 0));
        var bend = Create.PolyCurve(new ICurve[] { line, Create.Line(P(20, 0), P(20, 10)) });

        // The thickness is applied on each side of the centre line. The 20-long line at 2
        // therefore becomes 20 × 4 = 80.
        var bar = line.Thicken(2, EndCapType.Butt, Vector.ZAxis);
        // For the L of legs 20 and 10 at thickness 1, the band is 2 wide. The outer corner gains
        // what the inner corner loses, so the area is 30 × 2 = 60.
        var ell = bend.Thicken(1, EndCapType.Butt, Vector.ZAxis);
        // A closed outline thickens into two rings, inner 8 × 8 = 64 and outer 12 × 12 = 144,
        // returned together as a polycurve.
        var rings = (PolyCurve)Square(0, 0, 10).Thicken(1, EndCapType.Butt, Vector.ZAxis);

        Assert.True(Query.IIsClosed(bar) && Query.IIsClosed(ell));
        Assert.Equal(80, Query.IArea(bar), 6);
        Assert.Equal(60, Query.IArea(ell), 6);
        Assert.Equal(new[] { 64.0, 144.0 }, rings.Curves.Select(c => Math.Round(Query.IArea(c), 6)).OrderBy(a => a));
        // Only the butt end cap is expected to work; a round cap throws.
        Assert.Throws<NotImplementedException>(() => line.Thicken(2, EndCapType.Round, Vector.ZAxis));
    }

    // ---- helpers the building factories use ----

    [Fact]
    public void MinimumBoundingBoxOfRotatedRectangleIsTheRectangle()
    {
        // A 40 by 10 rectangle is rotated 30 degrees, so its axis-aligned bounding box would be
        // larger than it.
        var rect = new Rectangle(40, 10).Rotate(P(0, 0), Vector.ZAxis, Math.PI / 6);

        var box = rect.GetMinimumBoundingBox();

        // The minimum box matches the rectangle itself, with area 40 × 10 = 400, and contains it
        // within a tolerance of 1e-6.
        Assert.Equal(400, Query.IArea(box), 6);
        Assert.True(Query.IIsContaining(box, rect, true, 1e-6));
    }

    [Fact]
    public void OffsettingOneSegmentMovesItOutwardAndRejectsSelfCrossing()
    {
        var square = Square(0, 0, 10);
        // A U shape whose notch spans x 10 to 20 from y = 10 up to the top edge.
        var u = Create.Polygon(new List<Point> { P(0, 0), P(30, 0), P(30, 30), P(20, 30), P(20, 10), P(10, 10), P(10, 30), P(0, 30) });

        // Segment 0 is the bottom edge. Moving it 5 outward makes the square 10 × 15 = 150.
        Assert.True(square.TryOffsetSegment(5, 0, out var deeper));
        Assert.Equal(150, Query.IArea(deeper), 6);
        // The point (5, −3) lies just below the bottom edge, so segment 0 is the closest.
        Assert.Equal(0, square.ClosestSegmentIndex(P(5, -3)));
        // Segment 3 is the notch wall at x = 20, whose outside faces −x. Moving it 15 takes it to
        // x = 5, past the other wall at x = 10, so the polygon would cross itself and the call
        // returns false.
        Assert.False(u.TryOffsetSegment(15, 3, out _));
    }

    [Fact]
    public void OffsettingTheLastSegmentMovesTheFirstVertexWithoutKeepingIt()
    {
        // Segment 3 here is the closing edge, from (3, 10) back to (0, 0).
        var last = Create.Polygon(new List<Point> { P(0, 0), P(10, 0), P(10, 10), P(3, 10) });
        // The same outline rotated so that the same edge is segment 0 gives the reference result.
        var first = Create.Polygon(new List<Point> { P(3, 10), P(0, 0), P(10, 0), P(10, 10) });

        Assert.True(last.TryOffsetSegment(2, 3, out var moved));
        Assert.True(first.TryOffsetSegment(2, 0, out var expected));
        // Moving the closing edge also moves vertex 0, but no extra vertex is added, so the count
        // stays at four.
        Assert.Equal(4, moved.Vertices.Count);
        Assert.Equal(Query.IArea(expected), Query.IArea(moved), 6);
    }

    [Fact]
    public void InsertVerticesKeepsOnlyPointsOnTheOutlineInOrder()
    {
        var square = Square(0, 0, 10);

        // (5, 10) and (10, 5) lie on the outline and are inserted. (3, 3) is inside and is
        // dropped.
        var result = square.InsertVertices(new[] { P(5, 10), P(10, 5), P(3, 3) });

        // The inserted points appear in walking order along the outline, not in the order they
        // were passed.
        Assert.Equal(new[] { (0.0, 0.0), (10, 0), (10, 5), (10, 10), (5, 10), (0, 10) }, result.Vertices.Select(p => (p.X, p.Y)));
        Assert.Equal(new[] { 90.0, 90, 90, 90 }, square.GetPolygonInternalAngles().Select(a => Math.Round(a, 6)));
    }

    [Fact]
    public void LineBooleansClassifyPiecesAgainstAConcaveOutline()
    {
        var u = Create.Polygon(new List<Point> { P(0, 0), P(30, 0), P(30, 30), P(20, 30), P(20, 10), P(10, 10), P(10, 30), P(0, 30) });
        // The line at y = 20 runs from x = −5 to 35 and passes through both arms of the U and
        // across the notch.
        var across = Create.Line(P(-5, 20), P(35, 20));

        // The parts inside are x 0 to 10 and x 20 to 30, so the total length is 20.
        Assert.Equal(20, across.LineBooleanIntersection(u).Sum(l => Query.Length(l)), 6);
        // The parts outside are x −5 to 0, x 10 to 20 (the notch) and x 30 to 35, which makes
        // three lines.
        Assert.Equal(3, across.LineBooleanDifference(u).Count);
    }

    // ---- curve helpers: offsets, divisions, fillets, rectangles, extrusions ----

    [Fact]
    public void VerticalLineOffsetsSidewaysWithoutAGivenNormal()
    {
        // This line runs along Z, so the offset direction cannot be taken from an XY normal.
        var vertical = Create.Line(Create.Point(0, 0, 0), Create.Point(0, 0, 10));

        // The offset is expected to come back as a Line one unit to the side of the input.
        var offset = (Line)vertical.IOffsetSafe(1);

        Assert.Equal(1, Query.Distance(vertical.Start, offset.Start), 6);
    }

    [Fact]
    public void DivisionsGiveTheAskedCountAndTheEndPointOnce()
    {
        var line = Create.Line(P(0, 0), P(10, 0));

        // Asking for a count of 10 gives exactly 10 points.
        Assert.Equal(10, line.IDivideByCount(10).Count);
        // Steps of 2.5 on a 10-long line give 0, 2.5, 5, 7.5 and 10, with the end point included
        // once.
        Assert.Equal(new[] { 0.0, 2.5, 5, 7.5, 10 }, line.IDivideByLength(2.5).Select(p => Math.Round(p.X, 6)));
    }

    [Fact]
    public void FilletRoundsCornersWithTheRadiusAndKeepsEachSideOnce()
    {
        // Fillet of two lines meeting at a right angle with radius 2. Curves[1] is the arc, a
        // quarter circle of length 2π × 2 / 4 = π.
        var corner = Create.Line(P(0, 0), P(10, 0)).ArcBetweenLinesThatMeet(Create.Line(P(10, 0), P(10, 10)), 2);
        // An open polyline with two corners, at (10, 0) and (10, 10).
        var filleted = Create.Polyline(new List<Point> { P(0, 0), P(10, 0), P(10, 10), P(0, 10) }).Fillet(2);

        Assert.Equal(Math.PI, Query.ILength(corner.Curves[1]), 6);
        // Each fillet trims 2 from both sides of its corner. The straight parts are 8 + 6 + 8 =
        // 22.
        Assert.Equal(22, filleted.Curves.OfType<Line>().Sum(l => Query.Length(l)), 6);
    }

    [Fact]
    public void RotatedRectangleMovesWholeAndContoursAcrossItsWidth()
    {
        var rect = new Rectangle(40, 10);

        // Rotating and then moving the rectangle keeps its area at 400.
        Assert.Equal(400, Query.IArea(rect.Rotate(P(0, 0), Vector.ZAxis, Math.PI / 6).Moved(5, 0)), 6);
        // The rectangle is centred on the origin. Three contours across its 10 width fall at y =
        // −5, 0 and 5, each 40 long, which puts the outer two on the edges.
        Assert.Equal(new[] { (40.0, -5.0), (40, 0), (40, 5) }, rect.Contour(3, false).Select(l => (Math.Round(Query.Length(l), 6), Math.Round(l.Mid().Y, 6))));
    }

    [Fact]
    public void VerticalExtrusionIsAsTallAsItsHeight()
    {
        // The extrusion is rendered to a mesh. Its highest vertex should sit at the extrusion
        // height of 3.
        var mesh = BH.Engine.Representation.Compute.RenderMesh(new VerticalExtrusion(Square(0, 0, 10), 3));

        Assert.Equal(3, mesh.Vertices.Max(v => v.Point.Z), 6);
    }
}
