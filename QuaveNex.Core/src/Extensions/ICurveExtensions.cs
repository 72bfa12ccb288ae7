using BH.oM.Geometry;

namespace QuaveNex.Core.Extensions
{
    public static class ICurveExtensions
    {
        /// <summary>
        /// Calculates the centroid of the control points defining the curve
        /// </summary>
        public static Point ControlPointCentroid(this ICurve curve)
        {
            return curve.IControlPoints().Average();
        }

        /// <summary>
        /// Closes a non-closed curve by connecting the start and end points with a Line
        /// Boundary curves and closed polycurves will remain the same, as will open curves that
        /// already connect their start and end points.
        /// </summary>
        /// <param name="tolerance"></param>
        public static ICurve IClose(this ICurve curve, double tolerance = Tolerance.Distance)
        {
            // Curve already closed, no need to close
            if (curve.IIsClosed(tolerance) || curve.IIsLinear()) return curve;

            // Connect start and end
            Line closureLine = Engine.Geometry.Create.Line(curve.IEndPoint(), curve.IStartPoint());
            // The closing line goes first, from end back to start, so the polycurve runs from the
            // original end around to the end again.
            List<ICurve> allCurves = new() { closureLine };
            allCurves.AddRange(curve.ISubParts());

            PolyCurve closedCurve = Engine.Geometry.Create.PolyCurve(allCurves);

            return closedCurve;
        }

        /// <summary>
        /// "Thickens" (inverse of Simplify) a curve, offseting both sides by offset amount
        /// </summary>
        /// <inheritdoc cref="BH.Engine.Geometry.Modify.IOffset(ICurve, double, Vector, bool, double)"/>
        /// <param name="cap">Defines the shape of the top and bottom closing of the polycurve</param>
        public static ICurve Thicken(this ICurve curve, double offset, Enums.EndCapType cap, Vector normal = null, bool tangentExtensions = false, double tolerance = Tolerance.Distance)
        {
            // Only flat caps are built; round caps throw.
            if (cap == Enums.EndCapType.Round) throw new NotImplementedException();

            // Offset lines and polylines which have 2 control points - major glitches if you use IOffset because of its checks?
            ICurve offset1, offset2;
            // Two-point polylines are rebuilt as a single Line before offsetting.
            if (curve is Polyline pline && pline.IControlPoints().Count == 2) 
            {
                Line singleSegmentCurve = Engine.Geometry.Create.Line(pline.IStartPoint(), pline.IEndPoint());

                offset1 = Engine.Geometry.Modify.Offset(singleSegmentCurve, offset, normal, tangentExtensions, tolerance);
                // The second offset is flipped so the four pieces chain head to tail: side one,
                // cap, side two reversed, cap.
                offset2 = Engine.Geometry.Modify.Flip(Engine.Geometry.Modify.Offset(singleSegmentCurve, -offset, normal, tangentExtensions, tolerance));
            }
            else
            {
                offset1 = curve.IOffset(offset, normal, tangentExtensions, tolerance);
                offset2 = curve.IOffset(-offset, normal, tangentExtensions, tolerance).IFlip();
            }

            // Caps join the end of each side to the start of the other, closing the loop.
            Line endCap1 = Engine.Geometry.Create.Line(offset1.IEndPoint(), offset2.IStartPoint());
            Line endCap2 = Engine.Geometry.Create.Line(offset2.IEndPoint(), offset1.IStartPoint());

            PolyCurve result = Engine.Geometry.Create.PolyCurve(new[] { offset1, endCap1, offset2, endCap2 });

            return result;
        }

        public static List<ICurve> Split(this ICurve curve, IEnumerable<ICurve> splitters, double tolerance = Tolerance.Distance)
        {
            // Nulls are dropped first; non-planar curves or no splitters return the curve
            // unchanged in a one-item list.
            splitters = splitters.Where(c => c != null).ToList();

            if (splitters.Count() == 0 || !curve.IIsPlanar(tolerance)) return curve.ObjectToList();

            List<Point> intersections = splitters.SelectMany(crv => curve.ICurveIntersections(crv)).ToList();

            return curve.ISplitAtPoints(intersections).ToList();
        }

        /// <summary>
        /// Tests each control point for containment but discards the answers, so the curve always
        /// comes back unchanged.
        /// </summary>
        private static ICurve RemoveTerminalPointsRecursive(ICurve curve, BoundaryCurve bounds)
        {
            List<Point> pts = curve.IControlPoints();
            if (curve.IIsClosed()) return curve;


            for (int c = 0; c < pts.Count; c++)
            {
                bounds.IIsContaining(pts[c].ObjectToList());
            }

            return curve;
        }

        /// <summary>
        /// Returns the smaller of the point's distances to the curve's start and end.
        /// </summary>
        public static double DistanceToEnds(this Point point, ICurve curve)
        {
            var distToStart = point.Distance(curve.IStartPoint());
            var distToEnd = point.Distance(curve.IEndPoint());

            if (distToStart < distToEnd) return distToStart;
            else return distToEnd;
        }

        /// <summary> Splits the boundary curve into closed boundary curves using the <paramref name="splitters"/> provided </summary>
        public static List<BoundaryCurve> SplitIntoClosedCurves(this BoundaryCurve curve, List<ICurve> splitters, double tolerance = Tolerance.Distance)
        {
            // 0. 1. Get rid of pathological cases (i.e. Splitters which are contained [coincident or not] in or contain their boundary and defective splitters)
            splitters = splitters.Where(c => c != null)
                                 .Where(splitter => !curve.IIsContaining(splitter, false) && !splitter.IIsContaining(curve))
                                 .Where(splitter => !splitter.IIsSelfIntersecting()).ToList();

            // 2. Get rid of useless inputs for result which will persist regardless
            int splitterCount = splitters.Count;
            // With nothing left to split with, the input comes back alone in a list.
            if (splitterCount == 0) return curve.ObjectToList();

            // 3. State final storage for hopped boundaries but start the loop with the input boundary
            List<BoundaryCurve> upcomingBoundaries = new List<BoundaryCurve>() { curve };
            List<BoundaryCurve> boundariesToReturn = new List<BoundaryCurve>() { curve };

            // 4. Loop through all the input splitters
            for (int i = 0; i < splitterCount; i++)
            {
                var currentSplitter = splitters[i];
                // The result list is restarted for every splitter and gathers the pieces of all
                // boundaries, which the next splitter then cuts.
                boundariesToReturn = new List<BoundaryCurve>();

                // Iterate through all boundaries generated so far
                for (int j = 0; j < upcomingBoundaries.Count; j++)
                {
                    List<BoundaryCurve> pieces = new List<BoundaryCurve>();
                    var boundary = upcomingBoundaries[j];

                    // Intersections are taken against the current boundary piece.
                    List<Point> intersections = boundary.ICurveIntersections(currentSplitter);
                    List<ICurve> splitterFragments = currentSplitter.ISplitAtPoints(intersections).Where(crv => boundary.IIsContaining(crv)).ToList();

                    List<ICurve> boundaryFragments = boundary.ISplitAtPoints(intersections);

                    // A boundary not cut into at least two fragments is passed on as it is.
                    if (boundaryFragments.Count < 2) pieces.Add(boundary);
                    else
                    {
                        foreach (ICurve fragment in boundaryFragments)
                        {
                            // A splitter fragment matches when both its ends lie on ends of this
                            // boundary fragment and its midpoint is inside the boundary.
                            ICurve? matchingSplitter = splitterFragments.Find(crv => crv.IStartPoint().DistanceToEnds(fragment).AlmostZero(1e-5) &&
                                                                                     crv.IEndPoint().DistanceToEnds(fragment).AlmostZero(1e-5) &&
                                                                                     boundary.IIsContaining(crv.IPointAtParameter(0.5).ObjectToList()));


                            // A splitter coinciding with the fragment would give a zero-area loop,
                            // so it is skipped.
                            if (matchingSplitter != null && !matchingSplitter.SharesStartMidAndEnd(fragment))
                            {
                                // The splitter is flipped when needed so it starts where the
                                // fragment ends and the pair forms a closed loop.
                                if (!matchingSplitter.IStartPoint().Distance(fragment.IEndPoint()).AlmostZero(1e-5)) matchingSplitter = matchingSplitter.IFlip();


                                var result = new List<ICurve>() { fragment, matchingSplitter };

                                pieces.Add(Engine.Geometry.Create.BoundaryCurve(result));
                            }
                        }

                        // Whatever the new loops do not cover is added back as further boundaries.
                        var difference1 = Engine.Geometry.Compute.BooleanDifference(boundary, pieces).Select(pCrv => Engine.Geometry.Create.BoundaryCurve(pCrv.Curves)).ToList();

                        pieces.AddRange(difference1);
                    }

                    boundariesToReturn.AddRange(pieces);
                }

                upcomingBoundaries = boundariesToReturn;
            }

            return boundariesToReturn;
        }

        /// <summary>
        /// Ends may match in either direction, but the midpoints must coincide, so two different
        /// arcs between the same points are told apart.
        /// </summary>
        public static bool SharesStartMidAndEnd(this ICurve curve, ICurve curve2, double tolerance = Tolerance.Distance)
        {
            if (!curve.IStartPoint().IsEqual(curve2.IStartPoint(), tolerance) &&
                !curve.IStartPoint().IsEqual(curve2.IEndPoint(), tolerance)) return false;
            if (!curve.IEndPoint().IsEqual(curve2.IStartPoint(), tolerance) &&
                !curve.IEndPoint().IsEqual(curve2.IEndPoint(), tolerance)) return false;

            //midpoint test
            return curve.IPointAtParameter(0.5).IsEqual(curve2.IPointAtParameter(0.5), tolerance);
        }


        /// <summary>
        /// Converts a closed planar curve to a boundary curve, or returns null if the curve
        /// is a line, is open or is not planar
        /// </summary>
        public static BoundaryCurve? ToBoundaryCurve(this ICurve curve)
        {
            // Boundaries pass through as they are; lines, open or non-planar curves give null.
            if (curve is BoundaryCurve boundary) return boundary;
            if (curve is Line || !curve.IIsClosed() || !curve.IIsPlanar()) return null;
            // Polycurves already define closed loops, but this isn't necessarily always the case
            // if the poly cnotains curves of different types (Line, Arc, PolyLine, etc...)
            if (curve is PolyCurve polyCurve && polyCurve.IIsClosed() && polyCurve.IsPlanar())
            {
                // Polycurves are rebuilt from their sub-curves instead of being wrapped as one
                // item.
                return Engine.Geometry.Create.BoundaryCurve(polyCurve.Curves);
            }

            return Engine.Geometry.Create.BoundaryCurve(new() { curve });
        }

        /// <summary>
        /// Useful for functions which need "PolyCurve" as an input.
        /// </summary>
        public static PolyCurve ToPolycurve(this ICurve curve)
        {
            // Polycurves are returned as they are; boundaries are rebuilt from their curves;
            // anything else is wrapped as a single sub-curve.
            if (curve is PolyCurve poly) return poly;
            if (curve is BoundaryCurve boundaryCurve)
            {
                return Engine.Geometry.Create.PolyCurve(boundaryCurve.Curves);
            }

            return Engine.Geometry.Create.PolyCurve(new ICurve[] { curve });
        }

        /// <summary>
        /// Converts planar curves of the following types to their subpart <see cref="Line"/> and <see cref="Arc"/> objects,
        /// or returns null if no workable subpart exists in a <see cref="PolyCurve"/>
        /// </summary>
        private static List<ICurve>? ToArcsAndLines(this ICurve curve)
        {
            // Nurbs curves cannot be broken into lines and arcs, so they give null.
            if (curve is NurbsCurve) return null;

            if (curve is (Line or Arc)) return new List<ICurve> { curve };
            if (curve is Polyline pl) return pl.Segments().Cast<ICurve>().ToList();
            if (curve is Polygon gon) return gon.ISubParts().ToList();

            if (!(curve is PolyCurve || curve is BoundaryCurve)) return null;

            List<ICurve> retCurves = new();
            foreach (var c in curve.ISubParts())
            {
                switch (c)
                {
                    case Line:
                    case Arc:
                        retCurves.Add(c);
                        break;
                    // Nested polycurves, polygons and polylines are unpacked recursively; other
                    // sub-part types are dropped silently.
                    case (PolyCurve or Polygon or Polyline): //Unpack the polycurve
                        List<ICurve>? subCurve = c.ToArcsAndLines();
                        if (subCurve != null) retCurves.AddRange(subCurve);
                        break;
                }
            }

            // Null, not an empty list, signals that no line or arc was found.
            if (retCurves.Count > 0) return retCurves;
            else return null;
        }

        private static List<ICurve>? ToArcsLinesPolylines(this ICurve curve)
        {
            if (curve is (Polyline or Line or Arc)) return new() { curve };
            if (curve is Polygon polygon) return polygon.IToPolyline().ObjectToList<ICurve>();

            List<ICurve> retCurves = new();
            // Types that are neither handled nor a polycurve give an empty list, while a polycurve
            // with no usable parts gives null.
            if (!(curve is PolyCurve)) return new();

            foreach (var c in curve.ISubParts())
            {
                if (c is (Line or Arc or Polyline)) retCurves.Add(c);

                if (c is PolyCurve)
                {
                    List<ICurve>? subCurve = c.ToArcsLinesPolylines();
                    if (subCurve != null) retCurves.AddRange(subCurve);
                }
            }

            if (retCurves.Count > 0) return retCurves;
            else return null;
        }
    }
}
