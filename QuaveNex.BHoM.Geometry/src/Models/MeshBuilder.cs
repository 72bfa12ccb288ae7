using System.Collections;
using QuaveNex.BHoM.Geometry.Comparers;
using QuaveNex.BHoM.Geometry.Extensions;
using BH.Engine.Geometry;
using BH.oM.Geometry;

namespace QuaveNex.BHoM.Geometry.Models;

public static class MeshBuilder
{
    /// <summary>
    /// Builds a closed mesh from a floor triangulation, a translated and flipped copy as the lid,
    /// and triangulated side quads.
    /// </summary>
    public static Mesh FromExtrudedSurface(PlanarSurface baseSurface, Vector extruder)
    {
        var baseExternalOutline =
            BH.Engine.Geometry.Convert.IToPolyline(baseSurface.ExternalBoundary);

        var baseInternalOutlines = baseSurface.InternalBoundaries
            .Select(x => BH.Engine.Geometry.Convert.IToPolyline(x)).ToList();

        // Ensure anti clockwise order, projected on XY-plane (outline normal is upwards), if not we should reverse outline before processing
        baseExternalOutline = baseExternalOutline.EnsureAntiClockwise() as Polyline;

        // Ensure clockwise order, projected on XY-plane (outline normal is upwards), if not we should reverse outline before processing
        baseInternalOutlines = baseInternalOutlines.Select(x => x.EnsureClockwise() as Polyline).ToList();

        // Triangulate flat surface
        List<Polyline> polyTriangles =
            BH.Engine.Geometry.Triangulation.Compute.DelaunayTriangulation(baseExternalOutline,
                baseInternalOutlines);

        // Create a copy of the flat triangulated layer, move it by extruder vector and turns it upsidedown, to reduce tolerance issues on triangle normal direction we can set a fixed value -> boolean in Engine.Geometry.Triangulation.Compute.DelaunayTriangulation()
        List<Polyline> lidSurfaceOutlines = polyTriangles
            .Select(outline => BH.Engine.Geometry.Modify.Translate(outline, extruder))
            .Select(outline => BH.Engine.Geometry.Modify.Flip(outline)).ToList();

        // Merge meshPatch faces
        polyTriangles.AddRange(lidSurfaceOutlines);

        // Holes come first and the outer outline last. Each is extruded into side walls.
        IEnumerable<Polyline> outlines = baseInternalOutlines.Append(baseExternalOutline);

        var sideSurfaceOutlines = outlines.SelectMany(x => GetExtrudedFacesOutlines(x, extruder))
            .SelectMany(x =>
            {
                // This normal is never used; each side triangle is oriented by its own normal
                // below.
                var normal = x.Normal(1e-6);
                return BH.Engine.Geometry.Triangulation.Compute.DelaunayTriangulation(x)
                    .Select(a => a.EnsureClockwise(a.Normal(1e-6)) as Polyline).ToList();
            }).ToList();

        // Point comparison is at 5 decimals, so base and lid corners that differ by less merge
        // into one vertex.
        var comparer = new PointComparer(5);

        // Vertices are collected only from floor and lid triangles, before the side triangles are
        // added. Side corners are the same outline points moved by the extruder, so they still
        // match.
        var vertices = polyTriangles.SelectMany(x => x.Vertices()).Distinct(comparer).ToList();

        polyTriangles.AddRange(sideSurfaceOutlines);

        // Triangles whose corners cannot all be matched to a vertex are dropped, not reported.
        var faces = polyTriangles
            .Select(face => FindTriangleVertexIndices(face, vertices)).Where(faceIds => faceIds.Count == 3)
            .Select(x => BH.Engine.Geometry.Create.Face(x[0], x[1], x[2])).ToList();

        var mesh = BH.Engine.Geometry.Create.Mesh(vertices, faces);

        // The validity result is discarded, so an invalid mesh is still returned.
        mesh.IsValid();

        return mesh;
    }

    /// <summary>
    /// Returns three vertex indices, or an empty list when the polyline is not a triangle or a
    /// corner has no matching vertex.
    /// </summary>
    private static List<int> FindTriangleVertexIndices(Polyline triangle, List<Point> vertices)
    {
        List<int> vertexIndices = new List<int>();
        List<Point> triangleVertices = triangle.Vertices();

        if (triangleVertices.Count != 3)
        {
            return new List<int>();
        }

        // Loop vertices, check if if vertex is in vertices, if not, skip to next polyline
        // If all three vertices of polyline are in vertices, we add a new face based on these indices
        // When all polylines have processed the mesh should be complete

        foreach (var triangleVertex in triangleVertices)
        {
            var vertexIndex = vertices.FindIndex(x => triangleVertex.AlmostEquals(x));

            if (vertexIndex == -1)
            {
                return new List<int>();
            }

            vertexIndices.Add(vertexIndex);
        }

        return vertexIndices;
    }

    // Find the exterior sides of the extruded layer
    // Walk along outline segments and find its planar surfaces
    private static List<Polyline> GetExtrudedFacesOutlines(Polyline baseCurve, Vector extruder)
    {
        // Get all segments of the polyline outline
        List<Line> baseCrvParts = baseCurve.SubParts();
        // Each outline segment becomes one quad: start and end at the base, then end and start at
        // the extruded height.
        List<Polyline> sideOutlines = new List<Polyline>();
        // Each outline adds to the total area of each exterior extruded surface of the base curve.
        foreach (var baseCrvPart in baseCrvParts)
        {
            var startLine = baseCrvPart;
            // Create the end line of the surface edge
            var endLine = BH.Engine.Geometry.Modify.Translate(baseCrvPart, extruder);

            // Use the points of the edge from base curve and extruded up base curve to create the outline
            var surfaceOutline = BH.Engine.Geometry.Create.Polygon(
                new List<Point>() { startLine.Start, startLine.End, endLine.End, endLine.Start });

            sideOutlines.Add(surfaceOutline);
        }

        return sideOutlines;
    }
}
