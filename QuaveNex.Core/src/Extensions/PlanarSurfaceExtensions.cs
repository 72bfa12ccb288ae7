using BH.Engine.Geometry;
using BH.oM.Geometry;
using System.Collections.Generic;
using System.Linq;

namespace QuaveNex.Core.Extensions
{
    /// <summary>
    /// Extension methods for <see cref="PlanarSurface"/>.
    /// </summary>
    public static class PlanarSurfaceExtensions
    {
        /// <summary>
        /// Gets the control point centroid of the external boundary.
        /// </summary>
        public static Point ControlPointCentroid(this PlanarSurface surface) =>
            surface.ExternalBoundary.ControlPointCentroid();

        /// <summary>
        /// Splits a planar surface by a collection of curves.
        /// Handles both external and internal boundaries.
        /// </summary>
        public static List<PlanarSurface> Split(
            this PlanarSurface surface,
            IEnumerable<ICurve> splitters, double tolerance = 1e-6)
        {
            // The splitters are materialised once because every boundary below enumerates them
            // again.
            var splitterList = splitters.ToList();

            // Split external boundary
            var externalSplit = surface.ExternalBoundary.ToBoundaryCurve()
                .SplitIntoClosedCurves(splitterList, tolerance);

            // Split internal boundaries
            var internalSplit = surface.InternalBoundaries
                .Select(crv => crv.ToBoundaryCurve())
                .SelectMany(c => c.SplitIntoClosedCurves(splitterList, tolerance))
                .Cast<ICurve>()
                .ToList();

            var surfaces = new List<PlanarSurface>();
            foreach (var cs in externalSplit)
            {
                // Every piece of the external boundary receives all split internal curves as
                // candidate holes; the tolerance here is fixed at 1e-6 rather than the caller's
                // value.
                var newSurface = Create.PlanarSurface(cs, internalSplit, 1e-6);
                // Pieces from which no surface can be built are dropped, so the result may be
                // shorter than the number of split pieces, or empty.
                if (newSurface != null)
                    surfaces.Add(newSurface);
            }
            return surfaces;
        }
    }
}
