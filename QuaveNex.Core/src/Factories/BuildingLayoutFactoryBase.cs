using AIQ.Primitives.Extensions;
using QuaveNex.BHoM.Geometry.Extensions;
using static QuaveNex.Core.Constants.Enums;
using QuaveNex.Core.Factories.Models;
using QuaveNex.Core.Models;
using BH.Engine.Geometry;
using BH.Engine.Representation;
using BH.oM.Geometry;
using BH.oM.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaveNex.Core.Factories
{
    /// <summary>
    /// Base class for <see cref="BuildingLayoutFactoryFromParcel"/> and 
    /// <see cref="BuildingLayoutFactoryFromStudyArea"/>
    /// </summary>
    public class BuildingLayoutFactoryBase
    {
        /// <summary>
        /// Required gross floor area for the chosen mode. FAR mode multiplies site area by the
        /// ratio, e.g. 2000 m² at FAR 2.5 gives 5000 m². A missing target, or any other mode,
        /// yields 0.
        /// </summary>
        public static double GetRequiredGFA(
            BuildingTargetMode targetMode,
            double? targetGfa,
            double? targetFar,
            double siteArea)
        {
            return targetMode switch
            {
                BuildingTargetMode.FAR => siteArea * (targetFar ?? 0),
                BuildingTargetMode.GFA => targetGfa ?? 0,
                _ => 0,
            };
        }

        /// <summary>
        /// Adds whole floors round-robin across footprints so heights grow evenly, never letting
        /// the running total exceed targetGFA. The result can fall short of the target, and
        /// footprints that never got a floor are dropped.
        /// </summary>
        public List<BuildingCreationSpecs> GenerateMassingForTargetGFA(List<PolyCurve> footprints,
                                                                       double maxFloors,
                                                                       double targetGFA)
        {

            // Min() below throws on an empty sequence, so an empty input must return before
            // reaching it.
            if (footprints.Count == 0)
                return new List<BuildingCreationSpecs>();

            // Fractional floor limits round down, e.g. 4.7 allows 4 floors.
            var maxFloorCount = (int)Math.Floor(maxFloors);

            // 1. SETUP
            var totalFootprintArea = footprints.Sum(x => x.Area());
            double currentGFA = 0;

            // Wrap footprints in our driver object
            var buildings = footprints.Select(x =>
                new BuildingCreationSpecs(x, x.IArea(), floorCount: 0)).ToList();

            // Initialize minimum check optimization
            double globalMinFootprintArea = buildings.Min(x => x.FootprintArea);

            // 2. PRIMARY LOOP: Fill evenly until we hit target or everyone is maxed
            while (currentGFA < targetGFA)
            {
                // One pass adds at most one floor per building, so buildings listed earlier get
                // the next floor first when GFA runs short.
                foreach (var building in buildings)
                {
                    // If adding this specific floor would exceed the target GFA, 
                    // or the building is maxed, skip it.
                    // We check (currentGFA + building.FootprintArea) to predict the next step.
                    if (currentGFA + building.FootprintArea > targetGFA)
                        continue;

                    // A building at the floor cap is skipped but the pass continues, so smaller
                    // buildings can still take up the remaining GFA.
                    if (building.FloorCount < maxFloorCount)
                    {
                        building.FloorCount++;
                        currentGFA += building.FootprintArea;
                    }
                }

                // Optimization: Only look for 'active' buildings if there's enough GFA left to add any floor
                var activeBuildings = buildings.Where(x => x.FloorCount < maxFloorCount).ToList();

                // Exit if no one can grow
                if (activeBuildings.Count == 0)
                    break;

                // Update min footprint for the next cap check
                // (Assuming capped buildings stay capped or we recalculate)
                globalMinFootprintArea = activeBuildings.Min(x => x.FootprintArea);

                // Fast check: If the smallest possible floor addition exceeds target, stop.
                if (currentGFA + globalMinFootprintArea > targetGFA)
                    break;
            }

            // 3. DISCARD: Physically remove empty shells
            // This ensures the result only contains active geometry.
            buildings.RemoveAll(x => x.FloorCount == 0);

            // 4. FINALIZE
            return buildings;
        }

        /// <summary>
        /// Estimates the site's long axis by joining the midpoints of chords across the minimum
        /// bounding box. Returns null for a zero-length boundary, and also when no segment of the
        /// axis lies inside the boundary.
        /// </summary>
        public static Polyline GeneratePrimarySiteAxis(ICurve siteBoundary)
        {

            if (siteBoundary.ILength().AlmostZero())
                return null;

            var bBox = siteBoundary.GetMinimumBoundingBox();
            // Split min box into 10 parts
            var parallelCuts = bBox.Contour(10);
            var lines = new List<Line>();

            // Keep the longest bit of each line within the site boundary
            foreach (var cut in parallelCuts)
            {
                // A cut can cross a concave boundary several times; only the longest piece inside
                // is kept, and cuts that miss the site add nothing.
                var intersection = cut.LineBooleanIntersection(siteBoundary)
                                             .MaxBy(x => x.Length());
                if (intersection != null)
                {
                    lines.Add(intersection);
                }
            }

            // Get the line connecting all midpoints (roughly perpendicular to our lines)
            var polyLine = Create.Polyline(lines.Select(x => x.Mid()));
            // The midpoint line is extended by its own length at both ends so that it crosses the
            // boundary before it is clipped.
            var linelength = polyLine.Length();

            // Extend perpendicular line
            polyLine = polyLine.Extend(linelength, linelength);

            // Get the line points within the boundary
            var intPts = siteBoundary.ICurveIntersections(polyLine);
            
            // Choose the longest.
            return polyLine.SplitAtPoints(intPts)
                           .Where(x => siteBoundary.IIsContaining(new List<Point> { x.Mid() }))
                           .MaxBy(x => x.Length());
        }

        /// <summary>
        /// Checks if the given ICurve is a valid footprint
        /// </summary>
        /// <param name="curve"></param>
        /// <returns></returns>
        private static bool IsValidFootprint(ICurve curve)
        {

            // A closed curve is accepted as it is; otherwise only a two-loop ring, where the
            // larger loop holds the smaller, is accepted.
            if (curve.IIsClosed())
                return true;

            // Else, it better be an annulus
            var curves = new List<ICurve>();

            if (curve is BoundaryCurve bCurve)
            {
                curves = bCurve.Curves.ToList();
            }
            else if (curve is PolyCurve pCurve)
            {
                curves = pCurve.Curves.ToList();
            }
            else
            {
                return false;
            }

            // Must have 2 curves
            if (curves.Count != 2)
                return false;

            // Both closed
            if (curves.Any(x => !x.IIsClosed())) return false;

            // Picks the larger loop by area so the containment test does not depend on the order
            // of the loops.
            var bigCurve = curves.MaxBy(x => x.IArea());
            // Fetch first, smaller one
            var smallCurve = curves.Where(x => x != bigCurve).First();

            return bigCurve.IIsContaining(smallCurve, false);
        }

        /// <summary>
        /// Returns null for a footprint that is not valid. Each floor plate is the footprint raised
        /// by i × floorHeight, so floor 0 sits at the footprint's own height.
        /// </summary>
        internal Building CreateBuilding(BuildingCreationSpecs buildingData, double floorHeight)
        {

            if (!IsValidFootprint(
                buildingData.FootPrint))
            {
                return null;
            }

            Mesh envelope
                = CreateEnvelopeMesh(
                    buildingData.FootPrint,
                    buildingData.FloorCount, floorHeight);

            var floorSurfaces = new List<PlanarSurface>();

            var flr = Create.PlanarSurface(buildingData.FootPrint);

            for (int i = 0; i < buildingData.FloorCount; i++)
            {

                Vector translation = Vector.ZAxis * i * floorHeight;
                floorSurfaces.Add(flr.Translate(translation));
            }

            return new Building(envelope, floorSurfaces, floorHeight);
        }

        /// <summary>
        /// Creates a building mesh
        /// </summary>
        /// <param name="footprint"></param>
        /// <param name="floorCount"></param>
        /// <param name="floorHeight"></param>
        /// <returns></returns>
        public static Mesh CreateEnvelopeMesh(PolyCurve footprint,
                                          int floorCount,
                                          double floorHeight)
        {
            // The envelope height is floorCount × floorHeight, e.g. 5 floors of 3.2 give 16; it is
            // extruded as a closed solid.
            Vector translation = Vector.ZAxis * floorCount * floorHeight;

            var extrusion = Create.Extrusion(footprint, translation, true);

            return ToMesh(
                extrusion.RenderMesh());
        }

        /// <summary>
        /// Extracts vertex indices from a polylineTriangle in the list of mesh vertices.
        /// </summary>
        /// <param name="triangle">
        /// The original polyline representing the triangle (3 points). Points must match exactly with vertices in the mesh, otherwise they won't be found.
        /// </param>
        /// <param name="vertices">The mesh vertices list to search in.</param>
        /// <returns>A list of three integers representing the indices of the polylineTriangle's vertices in the mesh, or an empty list if not all vertices are found.</returns>
        private static List<int> FindTriangleVertexIndices(Polyline triangle, List<Point> vertices)
        {
            List<int> faceIds = new List<int>();

            // Get the vertices of the polylineTriangle
            var triVertices = triangle.Vertices();

            if (triVertices.Count != 3)
            {
                return new List<int>(); // Return an empty list if the polylineTriangle is not formed by exactly three vertices.
            }

            // Find the index of each vertex in the mesh
            foreach (var point in triVertices)
            {
                // Matching uses AlmostEquals, so the first vertex within tolerance wins when
                // near-duplicates exist.
                int index = vertices.FindIndex(x => point.AlmostEquals(x));
                if (index == -1)
                {
                    return new List<int>(); // Return an empty list if any vertex is not found.
                }
                faceIds.Add(index); // Add the index to the list of face IDs.
            }

            return faceIds;
        }

        /// <summary>
        /// Drops render data and keeps only positions and faces; face indices stay valid because
        /// the vertex order is kept.
        /// </summary>
        private static Mesh ToMesh(RenderMesh renderMesh)
        {
            return Create.Mesh(renderMesh.Vertices.Select(x => x.Point).ToList(), renderMesh.Faces);
        }
    }
}
