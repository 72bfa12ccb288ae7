/*
 * Performs Boolean operations on BHoM planar surfaces, treating each surface as an outer boundary
 * plus hole curves. BooleanUnion first sorts the surfaces into groups of touching or nested ones
 * with GroupClashingSurfaces, then merges each group on its own. The surface-based
 * BooleanDifference reuses that union for its subtractors. BooleanIntersection finishes by cutting
 * hole curves out through the curve-based BooleanDifference. Results are rebuilt with
 * Create.PlanarSurface, and null results are dropped wherever they are checked.
 */
using BH.Engine.Geometry;
using BH.oM.Geometry;

namespace QuaveNex.BHoM.Geometry.Extensions
{
    public static class PlanarSurfaceExtensions
    {
        public static Point ControlPointCentroid(this PlanarSurface surface)
        {
            return surface.ExternalBoundary.ControlPointCentroid();
        }

        public static List<PlanarSurface> Split(this PlanarSurface surface, IEnumerable<ICurve> splitters, double tolerance = BH.oM.Geometry.Tolerance.Angle)
        {
            // The outer boundary and each hole are cut separately. Every outer piece then receives
            // the full list of hole pieces, and pieces for which no surface can be made are
            // skipped.
            List<BoundaryCurve> externalSplit = surface.ExternalBoundary.ToBoundaryCurve().SplitIntoClosedCurves(splitters.ToList(), tolerance);
            List<ICurve> internalSplit = surface.InternalBoundaries.Select(crv => crv.ToBoundaryCurve()).SelectMany(c => c.SplitIntoClosedCurves(splitters.ToList(), tolerance)).Cast<ICurve>().ToList();
            List<PlanarSurface> splitSurfaces = new List<PlanarSurface>();
            foreach (BoundaryCurve external in externalSplit)
            {
                PlanarSurface? externalWithInternalHoles = Create.PlanarSurface(external, internalSplit, BH.oM.Geometry.Tolerance.Angle);
                if (externalWithInternalHoles != null)
                {
                    splitSurfaces.Add(externalWithInternalHoles);
                }
            }
            return splitSurfaces;
        }


        public static List<PlanarSurface> BooleanUnion(this List<PlanarSurface> surfaces, double tolerance = BH.oM.Geometry.Tolerance.Angle)
        {
            // Separate groups never interact, so each group's merged surfaces are added as they
            // are.
            List<List<PlanarSurface>> surfaceGroups = surfaces.GroupClashingSurfaces(tolerance);
            List<PlanarSurface> unions = new List<PlanarSurface>();
            foreach (List<PlanarSurface> group in surfaceGroups)
            {
                unions.AddRange(BooleanUnionGrouped(group, tolerance));
            }
            return unions;
        }

        public static bool IsContainingAll(this PlanarSurface surface, List<Point> points)
        {
            // Each point is tested on its own, and an empty point list passes.
            if (!points.All(p => surface.ExternalBoundary.IIsContaining(new List<Point>() { p }, tolerance: BH.oM.Geometry.Tolerance.Angle)))
            {
                return false;
            }
            // A point inside any hole counts as outside the surface.
            foreach (ICurve hole in surface.InternalBoundaries)
            {
                if (points.Any(p => hole.IIsContaining(new List<Point>() { p }, tolerance: BH.oM.Geometry.Tolerance.Angle)))
                {
                    return false;
                }
            }
            return true;
        }

        public static List<List<PlanarSurface>> GroupClashingSurfaces(this List<PlanarSurface> surfaces, double tolerance = BH.oM.Geometry.Tolerance.Angle)
        {
            if (surfaces.Count == 0)
            {
                return new List<List<PlanarSurface>>();
            }
            // Groups are built by taking the surfaces in order and checking each one against every
            // group formed so far.
            List<List<PlanarSurface>> groups = new List<List<PlanarSurface>>() { new List<PlanarSurface>() { surfaces[0] } };
            for (int i = 1; i < surfaces.Count; i++)
            {
                PlanarSurface testSurface = surfaces[i];
                List<int> groupsItClashesWith = new List<int>();
                for (int j = 0; j < groups.Count; j++)
                {
                    // Two surfaces clash when their outer boundaries cross, when the new outline
                    // crosses the other's holes, or when either surface holds all control points
                    // of the other's outer boundary, as with nesting without touching.
                    if (groups[j].Any(x => testSurface.ExternalBoundary.ICurveIntersections(x.ExternalBoundary, BH.oM.Geometry.Tolerance.Angle).Count > 0
                                              || testSurface.ExternalBoundary.ICurveIntersections(x.InternalBoundaries, BH.oM.Geometry.Tolerance.Angle).Count > 0
                                              || x.IsContainingAll(testSurface.ExternalBoundary.IControlPoints())
                                              || testSurface.IsContainingAll(x.ExternalBoundary.IControlPoints())))
                    {
                        groupsItClashesWith.Add(j);
                    }
                }
                // A surface with no clash starts a new group.
                if (groupsItClashesWith.Count == 0)
                {
                    groups.Add(new List<PlanarSurface>() { testSurface }); // no intersections so on its own
                }
                else if (groupsItClashesWith.Count == 1)
                {
                    groups[groupsItClashesWith[0]].Add(testSurface); //add to group - only one intersection
                }

                else
                {
                    // Clashing with several groups joins them. For example, groups [A] and [B]
                    // with C touching both become [C, A, B], placed after the untouched groups, so
                    // surfaces linked only through C end up together.
                    List<PlanarSurface> mergedGroup = new List<PlanarSurface>() { testSurface };
                    var notIntersectingGroups = groups.Where((x, j) => !groupsItClashesWith.Contains(j));
                    groups.Where((x, j) => groupsItClashesWith.Contains(j)).ToList().ForEach(x => mergedGroup.AddRange(x));
                    groups = notIntersectingGroups.Append(mergedGroup).ToList();
                }
            }
            return groups;
        }

        private static List<PlanarSurface> BooleanUnionGrouped(List<PlanarSurface> surfaces, double tolerance = BH.oM.Geometry.Tolerance.Angle)
        {
            // The union of the outer outlines can return closed curves lying inside another
            // result, for example a void enclosed by a ring of surfaces; these curves are moved
            // into the holes.
            List<PolyCurve> externals = Compute.BooleanUnion(surfaces.Select(x => x.ExternalBoundary).ToList()).ToList();
            List<ICurve> holes = new List<ICurve>();
            for (int i = 0; i < externals.Count; i++)
            {
                PolyCurve crv = externals[i];
                if (externals.Where(x => x != crv).ToList().Exists(x => x.IIsContaining(crv, true, BH.oM.Geometry.Tolerance.Angle)))
                {
                    externals.RemoveAt(i);
                    // Stepping back after a removal keeps the next curve from being skipped, and
                    // removed curves are no longer tested against.
                    i--;
                    holes.Add(crv);
                }
            }

            for (int i = 0; i < surfaces.Count; i++)
            {
                PlanarSurface s = surfaces[i];
                IEnumerable<PlanarSurface> otherSurfaces = surfaces.Except(new[] { s });
                // Each surface's own holes keep only the parts not covered by another surface in
                // the group, so an overlapping neighbour fills them.
                IEnumerable<ICurve> innerHoles = s.InternalBoundaries.SelectMany(x => x.BooleanDifference(otherSurfaces.ToList(), BH.oM.Geometry.Tolerance.Angle));
                holes.AddRange(innerHoles);
            }

            // Merges overlapping hole pieces; every outer outline then gets this whole hole list.
            holes = Compute.BooleanUnion(holes, BH.oM.Geometry.Tolerance.Angle).Cast<ICurve>().ToList();
            return externals.Select(x => new PlanarSurface(x, holes)).ToList();
        }

        public static List<PlanarSurface> BooleanDifference(this PlanarSurface surface, List<PlanarSurface> secondSet, double tolerance = BH.oM.Geometry.Tolerance.Angle)
        {

            // Unioning the subtractors first merges overlapping ones, so their outlines can be
            // removed in one pass.
            List<PlanarSurface> secondSetUnion = secondSet.BooleanUnion(tolerance);
            List<ICurve> subtractors = secondSetUnion.Select(x => x.ExternalBoundary).ToList();
            // The subtractors' holes mark areas they do not cover; these are kept further down.
            List<PolyCurve> interiors = Compute.BooleanUnion(secondSetUnion.SelectMany(x => x.InternalBoundaries)).ToList();
            List<PolyCurve> result = Compute.BooleanDifference(surface.ExternalBoundary, subtractors, BH.oM.Geometry.Tolerance.Angle);
            List<ICurve> externals = new List<ICurve>();
            List<ICurve> holes = new List<ICurve>();
            holes.AddRange(surface.InternalBoundaries);

            foreach (PolyCurve external in result)
            {
                // A result curve lying inside another result curve becomes a hole, such as the
                // ring left by a subtractor lying wholly within the surface.
                if (!result.Except(new[] { external }).Any(x => x.IIsContaining(external, true, BH.oM.Geometry.Tolerance.Angle)))
                {
                    externals.Add(external);
                }
                else
                {
                    holes.Add(external);
                }
            }

            // The parts of the subtractors' holes that fall within the surface's outline survive
            // the subtraction. They are returned as extra surfaces that share the same hole list.
            IEnumerable<PolyCurve> clippedInteriors = interiors.SelectMany(x => Compute.BooleanIntersection(x, surface.ExternalBoundary));
            return externals.Concat(clippedInteriors).ToList().Select(x => Create.PlanarSurface(x, holes)).Where(x => x != null).ToList();

        }

        public static List<PlanarSurface> BooleanDifference(this PlanarSurface surface, List<ICurve> subtractors, double tolerance = BH.oM.Geometry.Tolerance.Angle)
        {


            // A subtractor that encloses the whole outline removes everything.
            if (subtractors.Any(x => x.IIsContaining(surface.ExternalBoundary, true, BH.oM.Geometry.Tolerance.Angle)))
            {
                return new List<PlanarSurface>();
            }
            SeparateExternalsAndContainedCurves(Compute.BooleanDifference(surface.ExternalBoundary, subtractors, tolerance).Cast<ICurve>().ToList(), out List<ICurve> externals, out List<ICurve> internals);
            // Curves nested inside others in the difference result become holes, alongside the
            // surface's existing holes.
            List<ICurve> holes = surface.InternalBoundaries.Concat(internals).ToList();

            return externals.Select(x => Create.PlanarSurface(x, holes)).Where(x => x != null).ToList();

        }

        /// <summary>
        /// A curve counts as internal when any other curve in the list contains it; every other
        /// curve is external.
        /// </summary>
        private static void SeparateExternalsAndContainedCurves(List<ICurve> curves, out List<ICurve> externals, out List<ICurve> internals)
        {
            internals = new List<ICurve>();
            externals = new List<ICurve>();
            foreach (ICurve crv in curves)
            {
                if (curves.Except(new[] { crv }).Any(x => x.IIsContaining(crv, true, BH.oM.Geometry.Tolerance.Angle)))
                {

                    internals.Add(crv);
                }
                else
                {
                    externals.Add(crv);
                }
            }
        }

        public static List<PlanarSurface> BooleanIntersection(this PlanarSurface surface, List<PlanarSurface> intersectors, double tolerance = BH.oM.Geometry.Tolerance.Angle)
        {
            // Each intersector's outline is clipped to the surface's outline, which gives pieces
            // without holes.
            List<PlanarSurface> intersectedAreaSet = intersectors.SelectMany(x => Compute.BooleanIntersection(x.ExternalBoundary, surface.ExternalBoundary)).Select(x => Create.PlanarSurface(x)).ToList();
            // The holes of every intersector and of the surface are pooled and cut from each
            // piece, so a piece loses any hole area it overlaps.
            List<ICurve> holes = intersectors.SelectMany(x => x.InternalBoundaries).Concat(surface.InternalBoundaries).ToList();
            List<PlanarSurface> intersections = new List<PlanarSurface>();
            foreach (PlanarSurface s in intersectedAreaSet)
            {
                intersections.AddRange(s.BooleanDifference(holes, BH.oM.Geometry.Tolerance.Angle));
            }

            return intersections;
        }
    }
}
