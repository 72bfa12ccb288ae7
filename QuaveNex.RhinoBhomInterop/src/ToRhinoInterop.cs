/*
 * Converts BHoM geometry back into Rhino geometry through static extension methods.
 * ToRhino(ICurve) is the central dispatcher: arcs and circles become NURBS curves, polycurves and
 * boundary curves are rebuilt segment by segment by calling back into it, and any other curve
 * becomes a degree-1 curve through its control points. Planar surfaces send all their boundaries
 * through that dispatcher before building a brep. The ToOSMRhino variants build open or closed
 * straight-segment curves from polylines and polygons. Mesh conversion restores Rhino faces from
 * BHoM's -1 triangle marker.
 */
using BH.oM.Geometry;
using BH.Engine.Geometry;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;
using QuaveNex.BHoM.Geometry.Extensions;
namespace QuaveNex.RhinoBhomInterop
{
    public static class ToRhinoInterop
    {
        public static Rhino.Geometry.Brep ToRhino(this BH.oM.Geometry.PlanarSurface bhomSurface)
        {
            // The external boundary goes first, followed by every internal boundary, and all are
            // passed to CreatePlanarBreps together.
            var boundaryCurves = new List<ICurve>
            {
                bhomSurface.ExternalBoundary
            };
            boundaryCurves.AddRange(bhomSurface.InternalBoundaries);

            // Only the first planar brep is kept; null when none can be built.
            return Brep.CreatePlanarBreps(boundaryCurves.ToRhino(), 1e-06)?.FirstOrDefault();
        }
        public static Rhino.Geometry.Point3d ToRhino(this BH.oM.Geometry.Point point)
        {
            return new Rhino.Geometry.Point3d(point.X, point.Y, point.Z);
        }
        public static IEnumerable<Rhino.Geometry.Point3d> ToRhino(this IEnumerable<BH.oM.Geometry.Point> points)
        {
            return points.Select(pt => pt.ToRhino());
        }
        public static Rhino.Geometry.Arc ToRhinoArc(this BH.oM.Geometry.Arc arc)
        {
            // Rebuilds the arc through start, mid and end points, mirroring ToBHoM(Arc).
            return new Rhino.Geometry.Arc(arc.StartPoint().ToRhino(), arc.Mid().ToRhino(), arc.EndPoint().ToRhino());
        }

        /// <summary>
        /// Each segment is converted through ToRhino(ICurve), so nested curves recurse, and is
        /// appended in its stored order.
        /// </summary>
        public static Rhino.Geometry.PolyCurve BoundarycurveToRhino(this BH.oM.Geometry.BoundaryCurve curve)
        {
            var polyCurve = new Rhino.Geometry.PolyCurve();
            foreach (var segment in curve.Curves)
            {
                polyCurve.Append(segment.ToRhino());
            }
            return polyCurve;
        }

        /// <summary>
        /// Same approach as BoundarycurveToRhino, applied to a BHoM PolyCurve.
        /// </summary>
        public static Rhino.Geometry.PolyCurve PolycurveToRhino(this BH.oM.Geometry.PolyCurve curve)
        {
            var polyCurve = new Rhino.Geometry.PolyCurve();
            foreach (var segment in curve.Curves)
            {
                polyCurve.Append(segment.ToRhino());
            }
            return polyCurve;
        }

        public static PolylineCurve ToOSMRhino(this BH.oM.Geometry.Polygon curve)
        {
            // Every control point is converted with the same coordinates through
            // ToOSMRhino(Point).
            var points = curve.ControlPoints().Select(x => x.ToOSMRhino()).ToList();

            PolylineCurve polyLine = new PolylineCurve(points);

            // First closes the curve within 1e-3. It then moves the end point onto the start so
            // both coincide exactly, and runs the closing step again on the result.
            polyLine.MakeClosed(1e-3);

            polyLine.SetEndPoint(polyLine.PointAtStart);

            polyLine.MakeClosed(1e-3);

            return polyLine;
        }

        public static Curve ToOSMRhino(this BH.oM.Geometry.Polyline curve)
        {
            // Degree 1 gives straight segments between control points, so the shape matches the
            // polyline. No closing step is applied here.
            return Curve.CreateControlPointCurve(curve.ControlPoints.Select(x => x.ToOSMRhino()),1);
        }
        public static Point3d ToOSMRhino(this BH.oM.Geometry.Point point)
        {
            return point.ToRhino();
        }

        public static Rhino.Geometry.Curve ToRhino(this BH.oM.Geometry.ICurve curve)
        {
            // Checks run in order: arc, circle, polycurve, boundary curve. The first match decides
            // the result.
            if (curve is BH.oM.Geometry.Arc)
            {
                var arc = ((BH.oM.Geometry.Arc)curve).ToRhinoArc();
                return arc.ToNurbsCurve();
            }
            if (curve is BH.oM.Geometry.Circle)
            {
                return ((BH.oM.Geometry.Circle)curve).ToRhino();
            }
            if (curve is BH.oM.Geometry.PolyCurve)
            {
                return ((BH.oM.Geometry.PolyCurve)curve).PolycurveToRhino();
            }
            if (curve is BH.oM.Geometry.BoundaryCurve)
            {
                return ((BH.oM.Geometry.BoundaryCurve)curve).BoundarycurveToRhino();
            }

            // Fallback for all other types. For example, a Line gives its two endpoints and
            // becomes a straight two-point degree-1 curve.
            return Rhino.Geometry.Curve.CreateControlPointCurve(curve.IControlPoints().ToRhino(),1);
        }
        public static IEnumerable<Rhino.Geometry.Curve> ToRhino(this IEnumerable<BH.oM.Geometry.ICurve> curves)
        {
            return curves.Select(c => c.ToRhino());
        }

        public static Rhino.Geometry.Curve ToRhino(this BH.oM.Geometry.Circle circle)
        {
            // The plane is built only from the centre and normal, so Rhino chooses the in-plane
            // axes, and with them where the circle starts.
            var rhinoCircle = new Rhino.Geometry.Circle(new Rhino.Geometry.Plane(circle.Centre.ToRhino(), circle.Normal.ToRhino()), circle.Radius);
            return rhinoCircle.ToNurbsCurve();
        }
        public static Rhino.Geometry.Vector3d ToRhino(this BH.oM.Geometry.Vector vector)
        {
            return new Rhino.Geometry.Vector3d(vector.X, vector.Y, vector.Z);
        }
        public static Rhino.Geometry.Mesh ToRhino(this BH.oM.Geometry.Mesh mesh)
        {
            List<MeshFace> faces = new List<MeshFace>();
            foreach (var face in mesh.Faces)
            {
                // D == -1 marks a triangle, which becomes a three-index MeshFace. This reverses
                // ToBHoM(MeshFace).
                if (face.D == -1)
                    faces.Add(new MeshFace(face.A, face.B, face.C));
                else
                    faces.Add(new MeshFace(face.A, face.B, face.C, face.D));
            }
            List<Rhino.Geometry.Point3d> pts = mesh.Vertices.Select(pt => pt.ToRhino()).ToList();
            var rhinoMesh = new Rhino.Geometry.Mesh();
            // Vertices are added in their original order, so the face indices added next refer to
            // the right points.
            rhinoMesh.Vertices.AddVertices(pts);
            rhinoMesh.Faces.AddFaces(faces);
            return rhinoMesh;
        } 
    }
}
