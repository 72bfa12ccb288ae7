/*
 * Converts BHoM geometry back into Rhino geometry. The general curve converter dispatches on
 * runtime type. Arcs become NURBS curves, and polycurves and boundary curves are rebuilt by
 * appending each converted sub-curve, recursing as needed. Every other curve becomes a degree-1
 * curve through its control points. Meshes and planar surfaces are built from converted points,
 * faces and boundary curves.
 */
using System.Collections.Generic;
using System.Linq;
using QuaveNex.Core.Extensions;
using BH.Engine.Geometry;
using BH.oM.Geometry;
using Rhino.Geometry;

namespace QuaveNex.UI.RhinoBHoMInterop
{
    public static class ToRhinoInterop
    {
        public static Rhino.Geometry.Brep ToRhino(this BH.oM.Geometry.PlanarSurface bhomSurface)
        {
            // The external boundary goes first in the list and the internal boundaries follow. All
            // are converted together for CreatePlanarBreps with a tolerance of 1E-6, and First()
            // throws when no brep comes back.
            var curves = bhomSurface.ExternalBoundary.ObjectToList();

            curves.AddRange(bhomSurface.InternalBoundaries);

            return Rhino.Geometry.Brep.CreatePlanarBreps(curves.ToRhino(), 1E-6).First();
        }

        public static Point3d ToRhino(this BH.oM.Geometry.Point point)
        {
            return new Point3d(point.X, point.Y, point.Z);
        }

        public static IEnumerable<Point3d> ToRhino(this IEnumerable<BH.oM.Geometry.Point> points)
        {
            return points.Select(pt => pt.ToRhino());
        }

        public static Rhino.Geometry.Arc ToRhinoArc(this BH.oM.Geometry.Arc arc)
        {
            // Rhino's three-point Arc constructor receives start, middle and end, the same points
            // ToBHoMExtensions uses in the other direction.
            return new Rhino.Geometry.Arc(BH.Engine.Geometry.Query.StartPoint(arc).ToRhino(), arc.Mid().ToRhino(), BH.Engine.Geometry.Query.EndPoint(arc).ToRhino());
        }

        public static Rhino.Geometry.PolyCurve BoundarycurveToRhino(this BH.oM.Geometry.BoundaryCurve curve)
        {
            var rhinoPolyCrv = new Rhino.Geometry.PolyCurve();
            foreach (var crv in curve.Curves)
            {
                rhinoPolyCrv.Append(crv.ToRhino());
            }
            return rhinoPolyCrv;
        }

        public static Rhino.Geometry.PolyCurve PolycurveToRhino(this BH.oM.Geometry.PolyCurve curve)
        {
            var rhinoPolyCrv = new Rhino.Geometry.PolyCurve();
            foreach (var crv in curve.Curves)
            {
                rhinoPolyCrv.Append(crv.ToRhino());
            }
            return rhinoPolyCrv;
        }

        public static Rhino.Geometry.Curve ToRhino(this BH.oM.Geometry.ICurve curve)
        {
            if (curve is BH.oM.Geometry.Arc arc)
            {
                return arc.ToRhinoArc().ToNurbsCurve();
            }
            if (curve is BH.oM.Geometry.PolyCurve polycurve)
            {
                return polycurve.PolycurveToRhino();
            }
            if (curve is BH.oM.Geometry.BoundaryCurve boundarycurve)
            {
                return boundarycurve.BoundarycurveToRhino();
            }
            // Lines, polylines and polygons land here, and degree 1 joins their control points
            // with straight segments, so their shape is kept; any other curve type becomes its
            // control polygon.
            return Rhino.Geometry.Curve.CreateControlPointCurve(curve.IControlPoints().ToRhino(), 1);


        }

        public static IEnumerable<Rhino.Geometry.Curve> ToRhino(this IEnumerable<BH.oM.Geometry.ICurve> curves)
        {
            return curves.Select(c => c.ToRhino());
        }

        public static Rhino.Geometry.Mesh ToRhino(this BH.oM.Geometry.Mesh mesh)
        {
            var faces = new List<MeshFace>();
            foreach (Face face in mesh.Faces)
            {
                // A D of -1 marks a triangle, matching the encoding written by ToBHoMExtensions.
                if (face.D == -1)
                {
                    faces.Add(new MeshFace(face.A, face.B, face.C));
                }
                else
                {
                    faces.Add(new MeshFace(face.A, face.B, face.C, face.D));
                }
            }

            var vertices = mesh.Vertices.Select(pt => pt.ToRhino()).ToList();

            var rhinoMesh = new Rhino.Geometry.Mesh();
            // Vertices are added before faces and in the BHoM order, so face indices keep
            // referring to the same points.
            rhinoMesh.Vertices.AddVertices(vertices);
            rhinoMesh.Faces.AddFaces(faces);
            return rhinoMesh;
        }



    }
}
