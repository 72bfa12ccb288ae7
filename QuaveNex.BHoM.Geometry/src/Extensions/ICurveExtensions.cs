/*
 * Extension methods over BHoM curves that convert between curve types, divide and split curves,
 * offset and thicken them, and clip curves and lines against surfaces or closed boundaries. Most
 * methods check the runtime curve type, then hand the work to the BH.Engine.Geometry Create,
 * Compute, Query and Modify helpers, using one shared tolerance constant and no other shared
 * state. Several methods build on each other: Thicken calls OffsetAndMaintainClosure or
 * IOffsetSafe, and IOffsetSafe may call AssumeLineNormal. IDivideByCount passes parameters through
 * IDivideAtParameters to the GetDivisionPointsOnCurve overloads. The line booleans share
 * BooleanLine, and BooleanDifference subtracts the result of BooleanIntersection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AIQ.Primitives.Extensions;
using BH.oM.Geometry;
using BH.Engine.Geometry;

namespace QuaveNex.BHoM.Geometry.Extensions
{
    public static class ICurveExtensions
    {
        /// <summary>
        /// Distance tolerance used for closure, planarity, containment and intersection checks
        /// throughout the class.
        /// </summary>
        private const double eTolerance = 1e-6;

        /// <summary>
        /// Returns a Polygon when the curve is one, when it is a closed Polyline (rebuilt from its
        /// vertices), or when it is a PolyCurve (via ToPolygon). Open polylines and every other
        /// curve type return null.
        /// </summary>
        public static Polygon IToPolygon(this ICurve curve)
        {
            var poly = curve as Polygon;
            if (poly != null) {
                return poly;
            }

            var polyline = curve as Polyline;
            if (polyline != null && polyline.IsClosed(eTolerance)) {
                return Create.Polygon(polyline.Vertices(eTolerance), eTolerance);
            }

            var polycurve = curve as PolyCurve;
            if (polycurve != null) {
                return polycurve.ToPolygon();
            }

            return null;
        }
        public static List<Point> IDivideByLength(this ICurve curve, double divisionSize)
        {
            var startPoint = curve.IStartPoint();
            var endPoint = curve.IEndPoint();

            // A zero or negative size cannot divide anything, so only the two end points are
            // returned.
            if (divisionSize.LessThanORAlmostEquals(0, 1e-5)) {
                return new List<Point> { startPoint, endPoint };
            }

            var curveLength = curve.ILength();
            // When the size reaches the whole length there is nothing between the ends, so again
            // only the two end points are returned.
            if (divisionSize.GreaterThanORAlmostEquals(curveLength, 1e-5)) {
                return new List<Point> { startPoint, endPoint };
            }

            // The step is a fraction of the curve parameter range. For example, a length of 10 and
            // a size of 3 give 0.3, so the parameters are 0, 0.3, 0.6 and 0.9, and then 1.0 is
            // added, leaving a shorter last piece.
            var segmentDivideFraction = divisionSize / curveLength;
            var divisionParams = new List<double>();
            var param = 0.0;

            // The almost-equals stop avoids a second point near 1 from floating drift. With a step
            // of 0.25 the loop adds 0, 0.25, 0.5 and 0.75, stops at about 1.0, and only the
            // explicit 1.0 below closes the list.
            while (!param.GreaterThanORAlmostEquals(1, 1e-5)) {
                divisionParams.Add(param);
                param += segmentDivideFraction;
            }

            divisionParams.Add(1.0);
            return divisionParams.Select(param => curve.IPointAtParameter(param)).ToList();
        }

        /// <summary>
        /// A non-line curve becomes the straight chord from its start point to its end point, and
        /// any shape between the two is lost.
        /// </summary>
        public static Line ToLine(this ICurve curve)
        {
            var line = curve as Line;
            if (line != null) {
                return line;
            }

            return Create.Line(curve.IStartPoint(), curve.IEndPoint());
        }

        /// <summary>
        /// Open curves give an empty list. For each surface, the curve is intersected with the
        /// outer boundary, then the surface holes are subtracted from each piece. Pieces from
        /// different surfaces are appended in surface order and may overlap.
        /// </summary>
        public static List<ICurve> BooleanIntersection(this ICurve curve, List<PlanarSurface> surfaces, double tolerance = eTolerance)
        {
            if (!curve.IIsClosed(eTolerance)) {
                return new List<ICurve>();
            }

            var result = new List<ICurve>();
            foreach (var intersector in surfaces) {
                result.AddRange(Compute.BooleanIntersection(intersector.ExternalBoundary, curve, eTolerance).ToList().SelectMany(x =>
                Compute.BooleanDifference(x, intersector.InternalBoundaries, eTolerance)).ToList());
            }

            return result;
        }

        /// <summary>
        /// Subtracts from the curve every region it shares with the surfaces, as found by
        /// BooleanIntersection. An open curve gets an empty intersection list.
        /// </summary>
        public static List<ICurve> BooleanDifference(this ICurve curve, List<PlanarSurface> surfaces, double tolerance = eTolerance)
        {
            var intersections = curve.BooleanIntersection(surfaces);
            return Compute.BooleanDifference(curve, intersections, eTolerance).Cast<ICurve>().ToList();
        }

        /// <summary>
        /// Offsets the curve, supplying a default normal for straight inputs when none is given. A
        /// single Line, or a PolyCurve made only of lines, needs one so the offset side is defined.
        /// </summary>
        public static ICurve IOffsetSafe(this ICurve curve, double offset, Vector normal = null,
            bool tangentExtensions = false, double distTol = eTolerance, double angleTol = eTolerance)
        {
            var line = curve as Line;
            if (line != null) {
                if (normal == null) {
                    normal = AssumeLineNormal(line);
                }

                return line.Offset(offset, normal, tangentExtensions, distTol, angleTol);
            }

            var polyCurve = curve as PolyCurve;
            if (polyCurve != null && polyCurve.Curves.All(x => x is Line)) {
                if (normal == null) {
                    // The chord from start to end stands in for the whole line chain when the
                    // default normal is picked.
                    var startToEnd = Create.Line(polyCurve.StartPoint(), polyCurve.EndPoint());
                    normal = AssumeLineNormal(startToEnd);
                }

                return curve.IOffset(offset, normal, tangentExtensions, distTol, angleTol);
            }

            return curve.IOffset(offset, normal, tangentExtensions, distTol, angleTol);
        }

        /// <summary>
        /// Returns the Z axis unless the line runs along Z in either direction, because Z is then
        /// parallel to the line and cannot serve as a normal. In that case the direction is turned
        /// 90 degrees about the X axis, which gives a vector along Y.
        /// </summary>
        private static Vector AssumeLineNormal(Line line)
        {
            var lineDir = line.Direction();
            if (!lineDir.IsEqual(Vector.ZAxis) && !lineDir.IsEqual(Vector.ZAxis.Reverse())) {
                return Vector.ZAxis;
            }
            return lineDir.Rotate(Math.PI / 2, Create.Vector(1, 0, 0));
        }

        /// <summary>
        /// Splits the curve into count pieces of equal parameter length, and returns the curve
        /// unsplit for counts below 2.
        /// </summary>
        public static List<ICurve> IDivideByCount(this ICurve curve, int count)
        {
            if (count < 2) {
                return new List<ICurve> { curve };
            }

            var increment = 1 / (double)count;
            var divisionParams = new List<double>();

            double t = increment;
            // The interior parameters run up to 1 minus half a step, so drift cannot add a
            // parameter next to 1. For count 4 the step is 0.25 and t takes 0.25, 0.5 and 0.75;
            // 1.0 fails the 0.875 bound, which leaves three split points and four pieces.
            while (t < 1 - increment / 2) {
                divisionParams.Add(t);
                t += increment;
            }

            return curve.IDivideAtParameters(divisionParams);
        }

        public static List<ICurve> IDivideAtParameters(this ICurve curve, List<double> divisionParams)
        {
            // The dynamic variable makes overload resolution use the runtime type, so Polygon and
            // BoundaryCurve inputs reach their own overloads instead of the ICurve one.
            dynamic dynamicCurve = curve;
            List<Point> divisionPoints = GetDivisionPointsOnCurve(dynamicCurve, divisionParams);
            return curve.ISplitAtPoints(divisionPoints);
        }

        /// <summary>
        /// For a closed Polygon the start point is added in front of the interior points before the
        /// split.
        /// </summary>
        private static List<Point> GetDivisionPointsOnCurve(Polygon curve, List<double> divisionParams)
        {
            return GetDivisionPointsOnCurve((ICurve)curve, divisionParams).Prepend(curve.IStartPoint()).ToList();
        }
        /// <summary>
        /// BoundaryCurve gets the same treatment as Polygon: the start point is put first.
        /// </summary>
        private static List<Point> GetDivisionPointsOnCurve(BoundaryCurve curve, List<double> divisionParams)
        {
            return GetDivisionPointsOnCurve((ICurve)curve, divisionParams).Prepend(curve.IStartPoint()).ToList();
        }
        /// <summary>
        /// Parameters are clamped to between 1e-5 and 0.99999 so no division point falls exactly on
        /// a curve end.
        /// </summary>
        private static List<Point> GetDivisionPointsOnCurve(ICurve curve, List<double> divisionParams)
        {
            return divisionParams.Select(x => x.Clamp(1e-5, 0.99999)).Select(param => curve.IPointAtParameter(param)).ToList();
        }

        private static double Clamp(this double value, double min, double max) {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        /// <summary>
        /// With no normal given, the curve's own normal is used. The curve is flipped only when it
        /// runs clockwise about that normal, and otherwise the same instance is returned.
        /// </summary>
        public static ICurve EnsureAntiClockwise(this ICurve curve, Vector normal = null)
        {
            normal ??= curve.INormal();
            if (curve.IIsClockwise(normal)) {
                return curve.IFlip();
            }

            return curve;
        }

        /// <summary>
        /// Mirrors EnsureAntiClockwise: the curve is flipped unless it already runs clockwise about
        /// the normal.
        /// </summary>
        public static ICurve EnsureClockwise(this ICurve curve, Vector normal = null)
        {
            normal ??= curve.INormal();
            if (!curve.IIsClockwise(normal)) {
                return curve.IFlip();
            }

            return curve;
        }

        /// <summary>
        /// Collects the intersections with each curve in turn, so a point found against several
        /// curves appears once for each of them.
        /// </summary>
        public static List<Point> ICurveIntersections(this ICurve curve, IEnumerable<ICurve> curves, double tolerance = eTolerance)
        {
            return curves.SelectMany(x => curve.ICurveIntersections(x, tolerance)).ToList();
        }

        /// <summary>
        /// Offsets each part of a PolyCurve or BoundaryCurve separately when every part is a
        /// Polygon, so each closed loop stays closed. All other inputs get a plain IOffsetSafe.
        /// </summary>
        public static ICurve OffsetAndMaintainClosure(this ICurve curve, double offset, Vector normal = null,
            bool tangentExtensions = false, double distTol = eTolerance, double angleTol = eTolerance)
        {
            var curves = new List<ICurve>();

            bool isPolyCurve = false;
            bool isBoundaryCurve = false;
            PolyCurve polyCrv = curve as PolyCurve;
            if (polyCrv != null) {
                curves = polyCrv.Curves;
                isPolyCurve = true;
            } else {
                BoundaryCurve boundaryCrv = curve as BoundaryCurve;
                if (boundaryCrv != null) {
                    curves = boundaryCrv.Curves.ToList();
                    isBoundaryCurve = true;
                }
            }

            // This method does not handle polycurves made up of multiple curves that are not all polygons, e.g. lines and arcs
            if (!isBoundaryCurve && !isPolyCurve) {
                
                return curve.IOffsetSafe(offset, normal, tangentExtensions,
                    distTol, angleTol);
            }

            if (!curves.All(x => x is Polygon)) {
                return curve.IOffsetSafe(offset, normal, tangentExtensions,
                    distTol, angleTol);
            }
                
            // Offset results that come back as Polyline are turned back into Polygon, so the
            // rebuilt container holds the same kind of closed parts it started with.
            var offsetCurves = curves
                .Select(polygon => polygon.IOffsetSafe(offset, normal, tangentExtensions,
                    distTol, angleTol)).Select(
                    x =>
                    {
                        var polyline = x as Polyline;
                        if (polyline != null) {
                            return polyline.ClosedPolylineToPolygon();
                        }

                        return x;
                    })
                .ToList();

            // The output keeps the input container type: BoundaryCurve input gives a BoundaryCurve
            // and PolyCurve input gives a PolyCurve.
            if (!isPolyCurve) {
                return (PolyCurve)Create.BoundaryCurve(offsetCurves, eTolerance);
            } else {
                return Create.PolyCurve(offsetCurves);
            }
        }

        /// <summary>
        /// Cuts the line at its crossings with the boundary and sorts the pieces into inside and
        /// outside. If the boundary is open, both lists stay empty.
        /// </summary>
        private static void BooleanLine(Line line, ICurve boundary, out List<Line> linesInside, out List<Line> linesOutside)
        {
            linesInside = new List<Line>();
            linesOutside = new List<Line>();

            if (!boundary.IIsClosed(eTolerance)) {
                return;
            }

            var intersections = boundary.ICurveIntersections(line);

            // Add the start and end of the line to account for cases where the line ends on the edge of a polygon
            if (!intersections.Exists(p => p.AlmostEquals(line.Start, eTolerance))) {
                intersections.Add(line.Start);
            }

            if (!intersections.Exists(p => p.AlmostEquals(line.End, eTolerance))) {
                intersections.Add(line.End);
            }

            // Ordering the points along the line and building a polyline makes each SubPart one
            // span between consecutive cut points. Each span is classed by its midpoint, and a
            // span lying on the edge counts as inside.
            var splitLines = Create.Polyline(intersections.OrderAlong(line).ToList()).SubParts();
            linesInside = splitLines.Where(x => Query.IIsContaining(boundary,
                                                new List<Point> { x.Mid() }, true, eTolerance)).ToList();
            // Out parameters cannot be captured by a lambda, so a local copy of the inside list is
            // used in the outside filter.
            var capturedLinesInside = linesInside;
            linesOutside = splitLines.Where(x => !capturedLinesInside.Contains(x)).ToList();
        }

        /// <summary>
        /// Returns the parts of the line outside the closed boundary, empty if the boundary is
        /// open.
        /// </summary>
        public static List<Line> LineBooleanDifference(this Line line, ICurve boundary)
        {
            BooleanLine(line, boundary, out var _, out var linesOutside);
            return linesOutside;
        }

        /// <summary>
        /// Returns the parts of the line inside or on the closed boundary, empty if the boundary is
        /// open.
        /// </summary>
        public static List<Line> LineBooleanIntersection(this Line line, ICurve boundary)
        {
            BooleanLine(line, boundary, out var linesInside, out _);
            return linesInside;
        }

        /// <summary>
        /// The plain average of the control points, not an area or length centroid.
        /// </summary>
        public static Point ControlPointCentroid(this ICurve curve)
        {
            return curve.IControlPoints().Average();
        }

        /// <summary>
        /// Closed or straight curves are returned unchanged. Otherwise a line from the end back to
        /// the start is put first, followed by the sub-parts starting at the start point, which
        /// makes a continuous closed PolyCurve.
        /// </summary>
        public static ICurve IClose(this ICurve curve, double tolerance = eTolerance)
        {
            if (curve.IIsClosed(tolerance) || curve.IIsLinear(eTolerance)) {
                return curve;
            }

            var line = Create.Line(curve.IEndPoint(), curve.IStartPoint());
            var curves = new List<ICurve> { line };
            curves.AddRange(curve.ISubParts());
            return Create.PolyCurve(curves);
        }

        /// <summary>
        /// True when every control point lies within tolerance of the first one, meaning the curve
        /// has collapsed to a single location.
        /// </summary>
        public static bool IsPoint(this ICurve curve)
        {
            var pts = curve.IControlPoints();
            var firstPoint = pts[0];
            for (var i = 1; i < pts.Count; i++) {
                if (!pts[i].AlmostEquals(firstPoint, eTolerance)) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds a closed outline around the curve at the given distance on each side. Any cap
        /// type other than Butt throws.
        /// </summary>
        public static ICurve Thicken(this ICurve curve, double offset, EndCapType cap, Vector normal,
            bool tangentExtensions = false, double tolerance = eTolerance)
        {
            if (cap != EndCapType.Butt) {
                throw new NotImplementedException();
            }

            ICurve pline1, pline2;

            if (curve.IIsClosed(eTolerance)) {
                var offsetCurves = new List<ICurve>();

                // For a closed curve the inward and outward offsets form the two rings of the
                // outline.
                pline1 = curve.OffsetAndMaintainClosure(-offset , normal, tangentExtensions, tolerance);
                pline2 = curve.OffsetAndMaintainClosure(offset, normal, tangentExtensions, tolerance);

                // An offset that failed, collapsed to a point or encloses almost no area is
                // dropped, as happens when the inward offset exceeds the shape's half width.
                var pline1IsPoint = pline1 == null ||pline1.IsPoint() || pline1.IArea().AlmostZero(1e-5);
                var pline2IsPoint = pline2 == null || pline2.IsPoint() || pline2.IArea().AlmostZero(1e-5);

                if (!pline1IsPoint) {
                    offsetCurves.Add(pline1);
                }

                if (!pline2IsPoint) {
                    offsetCurves.Add(pline2);
                }


                // Both offsets degenerate, so no outline can be formed.
                if (offsetCurves.Count == 0) {
                    return null;
                }

                // Polygon inputs get Polygon rings back when the offset produced closed polylines.
                if (curve is Polygon) {
                    for (int i = 0; i < offsetCurves.Count; i++) {
                        if (offsetCurves[i] is Polyline polyline) {
                            offsetCurves[i] = polyline.ClosedPolylineToPolygon();
                        }
                    }
                }

                // A single surviving ring is returned alone instead of being wrapped in a
                // PolyCurve.
                if (offsetCurves.Count == 1) {
                    return offsetCurves[0];
                }

                return Create.PolyCurve(offsetCurves);
            }
            else {
                // The opposite-side offset is flipped so that, joined with the two end lines, the
                // four pieces run end to start in one loop.
                pline1 = curve.IOffsetSafe(offset, normal, tangentExtensions, tolerance);
                pline2 = curve.IOffsetSafe(-offset, normal, tangentExtensions, tolerance).IFlip();

                // Create a third and fourth line to make a closed curve
                var lineTerminus1 = Create.Line(pline1.IEndPoint(), pline2.IStartPoint());
                var lineTerminus2 = Create.Line(pline2.IEndPoint(), pline1.IStartPoint());

                return Create.PolyCurve(new[] { pline1, lineTerminus1, pline2, lineTerminus2 });
            }
        }

        /// <summary>
        /// Null splitters are dropped. With no splitters left, or a non-planar curve, the curve
        /// comes back alone in a list. Otherwise it is cut at every crossing with every splitter.
        /// </summary>
        public static List<ICurve> Split(this ICurve curve, IEnumerable<ICurve> splitters, double tolerance = eTolerance)
        {
            splitters = splitters.ToList().Where(c => c != null).ToList();
            if (splitters.Count() == 0 ||
                !curve.IIsPlanar(tolerance)) {
                return new List<ICurve> { curve };
            }

            var intersections = splitters.SelectMany(crv => curve.ICurveIntersections(crv)).ToList();

            return curve.ISplitAtPoints(intersections).ToList();
        }

        /// <summary>
        /// The point at parameter 0.5.
        /// </summary>
        public static Point Mid(this ICurve curve)
        {
            return curve.IPointAtParameter(0.5);
        }

        private static ICurve RemoveTerminalPointsRecursive(ICurve curve, BoundaryCurve bounds)
        {
            var pts = curve.IControlPoints();

            if (curve.IIsClosed(eTolerance)) {
                return curve;
            }

            for (var i = 0; i < pts.Count; i++) {
                bounds.IIsContaining(new List<Point> { pts[i] }, true);
            }

            return curve;
        }

        /// <summary>
        /// The smaller of the distances from the point to the curve's start and end points.
        /// </summary>
        public static double DistanceToEnds(this Point point, ICurve curve)
        {
            var startDistance = point.Distance(curve.IStartPoint());
            var endDistance = point.Distance(curve.IEndPoint());
            return startDistance < endDistance ? startDistance : endDistance;
        }

        /// <summary>
        /// Divides a closed boundary into closed regions along the splitters. Each splitter in turn
        /// cuts every current region, and the last splitter's regions are returned.
        /// </summary>
        public static List<BoundaryCurve> SplitIntoClosedCurves(this BoundaryCurve curve, List<ICurve> splitters, double tolerance = eTolerance)
        {
            // Splitters are dropped when they lie wholly inside the boundary without touching its
            // edge, when they enclose the boundary, or when they cross themselves, which leaves
            // those that can cut across it.
            splitters = splitters.Where(c => c != null).Where(
                splitter => !Query.IIsContaining(curve, splitter, false, eTolerance) &&
                            !Query.IIsContaining(splitter, curve, true, eTolerance)).Where(
                splitter => !Query.IIsSelfIntersecting(splitter, eTolerance)).ToList();

            if (splitters.Count == 0) {
                return new List<BoundaryCurve> { curve };
            }

            var regions = new List<BoundaryCurve> { curve };
            // newRegions gathers the regions produced by the current splitter. regions holds the
            // regions that the next splitter will cut.
            var newRegions = new List<BoundaryCurve> { curve };

            for (int i = 0; i < splitters.Count(); i++) {
                var splitter = splitters[i];
                newRegions = new List<BoundaryCurve> { };

                for (int c = 0; c < regions.Count; c++) {
                    var boundary = regions[c];
                    var toAdd = new List<BoundaryCurve>();

                    var intersections = boundary.ICurveIntersections(splitter, eTolerance);

                    // Only splitter pieces lying within the original curve, edges included, can
                    // become region edges.
                    var splitterSegments = Modify.ISplitAtPoints(splitter, intersections, eTolerance).Where(crv => Query.IIsContaining(curve, crv, true, eTolerance)).ToList();

                    var fragments = Modify.ISplitAtPoints(boundary, intersections, eTolerance);
                    // A region the splitter does not cut into two or more fragments passes through
                    // unchanged.
                    if (fragments.Count < 2) {
                        newRegions.Add(boundary);
                        continue;
                    }

                    foreach (var fragment in fragments) {
                        // A matching splitter piece must join both ends of the fragment and run
                        // through the region's interior, judged by its midpoint.
                        var match = splitterSegments.Find(
                            crv => crv.IStartPoint().DistanceToEnds(fragment).AlmostZero(1e-5) &&
                                   crv.IEndPoint().DistanceToEnds(fragment).AlmostZero(1e-5) &&
                                   boundary.IIsContaining(new List<Point> { crv.IPointAtParameter(0.5) }, true,
                                       eTolerance));

                        // A piece that coincides with the fragment itself would enclose nothing
                        // and is skipped. Otherwise it is oriented to start where the fragment
                        // ends, so the two together form a closed loop.
                        if (match != null && !match.SharesStartMidAndEnd(fragment, eTolerance)) {
                            if (!match.IStartPoint().Distance(fragment.IEndPoint()).AlmostZero(1e-5)) {
                                match = match.IFlip();
                            }

                            var crvs = new List<ICurve> { fragment, match };
                            toAdd.Add(Create.BoundaryCurve(crvs, eTolerance));
                        }
                    }
                    
                    // Whatever part of the region the new loops do not cover is added as well, so
                    // each cut region is fully replaced.
                    var boolDifferenceResult = Compute.BooleanDifference(boundary, toAdd, eTolerance).Select(pCrv => Create.BoundaryCurve(pCrv.Curves, eTolerance)).ToList();
                    toAdd.AddRange(boolDifferenceResult);
                    newRegions.AddRange(toAdd);
                }

                // If nothing was produced the previous regions are kept for the next splitter.
                regions = newRegions.Count > 0 ? newRegions : regions;
            }

            return newRegions;
        }

        /// <summary>
        /// The end points may match in either order, so a reversed copy counts as shared. The
        /// midpoint check separates two curves with the same ends but different paths, such as an
        /// arc and its chord.
        /// </summary>
        public static bool SharesStartMidAndEnd(this ICurve curve, ICurve curve2, double tolerance = eTolerance)
        {
            // Start
            if (!curve.IStartPoint().IsEqual(curve2.IStartPoint(), tolerance) &&
                !curve.IStartPoint().IsEqual(curve2.IEndPoint(), tolerance)) {
                return false;
            }
            // end
            if (!curve.IEndPoint().IsEqual(curve2.IStartPoint(), tolerance) &&
                !curve.IEndPoint().IsEqual(curve2.IEndPoint(), tolerance)) {
                return false;
            }
            // mid
            if (!curve.IPointAtParameter(0.5).IsEqual(curve2.IPointAtParameter(0.5), tolerance)) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// An existing BoundaryCurve is returned as is. Lines and open or non-planar curves give
        /// null, a closed planar PolyCurve gives up its parts, and any other curve is wrapped
        /// alone.
        /// </summary>
        public static BoundaryCurve ToBoundaryCurve(this ICurve curve)
        {
            var boundaryCurve = curve as BoundaryCurve;
            if (boundaryCurve != null) {
                return boundaryCurve;
            }

            if (curve is Line || !curve.IIsClosed(eTolerance) || !curve.IIsPlanar(eTolerance)) {
                return null;
            }

            var polyCurve = curve as PolyCurve;
            if (polyCurve != null && polyCurve.IIsClosed(eTolerance) && polyCurve.IsPlanar(eTolerance)) {
                return Create.BoundaryCurve(polyCurve.Curves, eTolerance);
            }

            return Create.BoundaryCurve(new List<ICurve> { curve }, eTolerance);
        }

        /// <summary>
        /// An existing PolyCurve is returned as is. A BoundaryCurve gives its parts to a new
        /// PolyCurve, and any other curve becomes a one-part PolyCurve.
        /// </summary>
        public static PolyCurve ToPolycurve(this ICurve curve)
        {
            var polycurve = curve as PolyCurve;
            if (polycurve != null) {
                return polycurve;
            }

            var bounds = curve as BoundaryCurve;
            if (bounds != null) {
                return Create.PolyCurve(bounds.Curves);
            }

            return Create.PolyCurve(new[] { curve });
        }

        private static List<ICurve> ToArcsAndLines(this ICurve curve)
        {
            if (curve is NurbsCurve) {
                return null;
            }

            if (curve is Line || curve is Arc) {
                return new List<ICurve> { curve };
            }

            var polyline = curve as Polyline;
            if (polyline != null) {
                return polyline.Segments().Cast<ICurve>().ToList();
            }

            var polygon = curve as Polygon;
            if (polygon != null) {
                return polygon.ISubParts().ToList();
            }

            if (!(curve is PolyCurve) && !(curve is BoundaryCurve)) {
                return null;
            }

            var result = new List<ICurve>();

            foreach (var crv in curve.ISubParts()) {
                if (crv is Line || crv is Arc) {
                    result.Add(crv);
                }
                else if (crv is PolyCurve || crv is Polygon || crv is Polyline) {
                    var subResults = ToArcsAndLines(crv);
                    if (subResults == null) {
                        continue;
                    }

                    result.AddRange(subResults);
                }
            }

            if (result.Count <= 0) {
                return null;
            }

            return result;
        }

        private static List<ICurve> ToArcsLinesPolylines(this ICurve curve)
        {
            if (curve is Polyline || curve is Line || curve is Arc) {
                return new List<ICurve>() { curve };
            }

            var polygon = curve as Polygon;
            if (polygon != null) {
                return new List<ICurve>() { polygon.IToPolyline() };
            }

            List<ICurve> result = new List<ICurve>();
            if (!(curve is PolyCurve)) {
                return new List<ICurve>();
            }

            foreach (var crv in curve.ISubParts()) {
                if (crv is Line || crv is Arc || crv is Polyline) {
                    result.Add(crv);
                }

                if (crv is PolyCurve) {
                    var subResults = ToArcsLinesPolylines(crv);
                    result.AddRange(subResults);
                }
            }

            if (result.Count <= 0) {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Tests the points one at a time and returns true at the first one the curve contains.
        /// </summary>
        public static bool IIsContainingAny(this ICurve curve, List<Point> points, bool acceptOnEdge = true, double tolerance = eTolerance)
        {
            foreach (var point in points) {
                if (curve.IIsContaining(new List<Point>() { point }, acceptOnEdge, tolerance)) {
                    return true;
                }
            }

            return false;
        }

        // Trimming not splitting

        public static List<ICurve> Trim(this ICurve curve, List<Polygon> splitters, bool removeOnEdge = true)
        {
            // The curve is cut at every crossing with the polygons, and each piece is kept only if
            // its midpoint lies in none of them. With removeOnEdge true, pieces lying on a polygon
            // edge are removed too.
            var intersections = curve.ICurveIntersections(splitters);

            var splits = curve.ISplitAtPoints(intersections);

            var result = new List<ICurve>();

            foreach (var split in splits) {
                var toInclude = true;
                foreach (var splitter in splitters) {
                    if (splitter.IIsContaining(new List<Point>() { split.Mid() }, removeOnEdge)) {
                        toInclude = false;
                        break;
                    }
                }

                if (toInclude) {
                    result.Add(split);
                }
            }

            return result;
        }
    }
}
