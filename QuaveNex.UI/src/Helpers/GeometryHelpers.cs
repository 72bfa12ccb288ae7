/*
 * Meshes Breps and extrusions with closed-object post-processing, stretches meshes vertically, and
 * slices meshes into horizontal contour curves. Brep meshing can produce several meshes, which
 * Join appends into a single mesh so that callers always receive one Mesh.
 */
using Rhino.Geometry;

namespace QuaveNex.UI.Helpers
{
    public static class GeometryHelpers
    {
        public static Curve[] GetContours(Mesh mesh, double contourInterval)
        {
            var boundingBox = mesh.GetBoundingBox(false);
            // The contour planes are spaced along the Z axis from the lowest to the highest point
            // of the bounding box, so every curve is horizontal and the curves are contourInterval
            // apart.
            return Mesh.CreateContourCurves(mesh, new Point3d(0, 0, boundingBox.Min.Z), new Point3d(0, 0, boundingBox.Max.Z), contourInterval);
        }

        internal static Mesh ConvertToMesh(Brep brep)
        {
            var meshingParameters = new MeshingParameters();
            meshingParameters.ClosedObjectPostProcess = true;
            return Join(Mesh.CreateFromBrep(brep, meshingParameters).ToList());
        }

        internal static Mesh ConvertToMesh(Extrusion extrusion)
        {
            var meshingParameters = new MeshingParameters();
            meshingParameters.ClosedObjectPostProcess = true;
            return Mesh.CreateFromExtrusion(extrusion, meshingParameters);
        }

        internal static void RescaleMesh(Mesh rhinoMesh, double height)
        {
            var boundingBox = rhinoMesh.GetBoundingBox(false);
            var baseZ = boundingBox.Min.Z;

            var baseCenter = new Point3d(boundingBox.Center.X, boundingBox.Center.Y, baseZ);

            var originalHeight = boundingBox.Max.Z - boundingBox.Min.Z;
            // Example: a mesh 4 units tall with a target height of 10 gives a factor of 2.5. A
            // flat mesh divides by zero.
            var scaleFactorZ = height / originalHeight;

            // Scaling about a plane through the base center keeps the bottom Z and the X and Y
            // extents fixed, so only the height changes.
            var transform = Transform.Scale(new Plane(baseCenter, Vector3d.ZAxis), 1.0, 1.0, scaleFactorZ);
            rhinoMesh.Transform(transform);
        }

        private static Mesh Join(List<Mesh> meshes)
        {
            Mesh joinedMesh = new Mesh();

            foreach (Mesh mesh in meshes)
            {
                joinedMesh.Append(mesh);
            }

            return joinedMesh;
        }
    }
}
