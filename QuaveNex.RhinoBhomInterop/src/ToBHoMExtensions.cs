/*
 * Converts Rhino geometry into BHoM geometry through static extension methods, mostly by copying
 * coordinates and handing construction to BH.Engine.Geometry.Create. Curve conversion works by
 * testing what shape a Rhino curve has (circle, polyline, arc or polycurve) and passing it to the
 * matching converter, with null returned when nothing matches. Polycurves are split into segments
 * that go back through ToBHoM(Curve), so nesting is handled by recursion. Meshes convert vertices
 * and faces separately, in the same order, so face indices keep pointing at the same points. No
 * state is shared between calls.
 */
using System.Collections.Generic;
using System.Linq;
using BH.oM.Geometry;
using Rhino.Geometry;

namespace QuaveNex.RhinoBhomInterop
{
    public static class ToBHoMExtensions
    {
        /// <summary>
        /// Copies the sixteen entries one by one with the same indexing, so Matrix[r, c] equals
        /// Rhino's Mrc; nothing is transposed.
        /// </summary>
        public static TransformMatrix ToBHoM(this Transform rhinoTransform)
        {
            TransformMatrix transform_matrix = new TransformMatrix();
            transform_matrix.Matrix = new double[4, 4];
            /* Row 0 */
            transform_matrix.Matrix[0, 0] = rhinoTransform.M00;
            transform_matrix.Matrix[0, 1] = rhinoTransform.M01;
            transform_matrix.Matrix[0, 2] = rhinoTransform.M02;
            transform_matrix.Matrix[0, 3] = rhinoTransform.M03;
            /* Row 1 */
            transform_matrix.Matrix[1, 0] = rhinoTransform.M10;
            transform_matrix.Matrix[1, 1] = rhinoTransform.M11;
            transform_matrix.Matrix[1, 2] = rhinoTransform.M12;
            transform_matrix.Matrix[1, 3] = rhinoTransform.M13;
            /* Row 2 */
            transform_matrix.Matrix[2, 0] = rhinoTransform.M20;
            transform_matrix.Matrix[2, 1] = rhinoTransform.M21;
            transform_matrix.Matrix[2, 2] = rhinoTransform.M22;
            transform_matrix.Matrix[2, 3] = rhinoTransform.M23;
            /* Row 3 */
            transform_matrix.Matrix[3, 0] = rhinoTransform.M30;
            transform_matrix.Matrix[3, 1] = rhinoTransform.M31;
            transform_matrix.Matrix[3, 2] = rhinoTransform.M32;
            transform_matrix.Matrix[3, 3] = rhinoTransform.M33;

            return transform_matrix;
        }

        public static ICurve ToBHoMXYOutline(this Brep rhinoSrf)
        {
            // Joins the 3D curves of all trim loops at 1e-06 tolerance and keeps the longest
            // joined result as the outline. The null check below returns null when no longest loop
            // is found.
            Curve longestLoop = Curve.JoinCurves(rhinoSrf.Loops.Select(x => x.To3dCurve()).ToList(), 1e-06).MaxBy(x => x.GetLength());
            if(longestLoop == null)
            {
                return null;
            }

            // The outline must lie in a plane; a non-planar loop yields null.
            if(!longestLoop.TryGetPlane(out Rhino.Geometry.Plane localPlane))
            {
                return null;
            }
            // A normal perpendicular to world Z means a vertical plane, which has no area seen
            // from above. Any other tilt passes, and the curve is converted with its 3D
            // coordinates, not projected onto XY.
            if(localPlane.Normal.IsPerpendicularTo(Vector3d.ZAxis))
            {
                return null;
            }

            return longestLoop.ToBHoM();
        }

        /// <summary>
        /// Tests run in a fixed order and the first match wins: circle, then polyline, then arc,
        /// then polycurve. Anything else, such as a general NURBS curve, yields null.
        /// </summary>
        public static ICurve ToBHoM2DegreeCrv(this Curve rhinoCrv)
        {
            if (rhinoCrv.TryGetCircle(out Rhino.Geometry.Circle circle))
                return circle.ToBHoM();
            if (rhinoCrv.TryGetPolyline(out Rhino.Geometry.Polyline polyLine))
            {
                // A two-point polyline becomes a Line. A closed one with more points becomes a
                // Polygon, for example a square whose first point is repeated at the end. An open
                // three-point path becomes a Polyline.
                if (polyLine.Count == 2)
                    return polyLine.ToBHoMLine();
                else if (polyLine.IsClosed)
                    return polyLine.ToBHoMPolygon();
                else
                    return polyLine.ToBHoMPolyline();
            }
            if (rhinoCrv.TryGetArc(out Rhino.Geometry.Arc arc))
                return arc.ToBHoM();
            if (rhinoCrv is Rhino.Geometry.PolyCurve)
                return ((Rhino.Geometry.PolyCurve)rhinoCrv).ToBHoM();

            return null;
        }

        public static BH.oM.Geometry.Circle ToBHoM(this Rhino.Geometry.Circle rhinoCircle)
        {
            return BH.Engine.Geometry.Create.Circle(rhinoCircle.Center.ToBHoM(), rhinoCircle.Radius);
        }
        public static BH.oM.Geometry.Arc ToBHoM(this Rhino.Geometry.Arc rhinoArc)
        {
            // Rebuilds the arc from start, mid and end points. These three points fix radius and
            // direction, so Rhino's arc plane is not copied.
            return BH.Engine.Geometry.Create.Arc(rhinoArc.StartPoint.ToBHoM(), rhinoArc.MidPoint.ToBHoM(), rhinoArc.EndPoint.ToBHoM());
        }
        public static BH.oM.Geometry.Line ToBHoM(this Rhino.Geometry.Line rhinoLine)
        {
            return BH.Engine.Geometry.Create.Line(rhinoLine.From.ToBHoM(), rhinoLine.To.ToBHoM());
        }
        public static BH.oM.Geometry.Point ToBHoM(this Point3d rhinoPoint)
        {
            return BH.Engine.Geometry.Create.Point(rhinoPoint.X, rhinoPoint.Y, rhinoPoint.Z);
        }
        public static IEnumerable<BH.oM.Geometry.Point> ToBHoM(this IEnumerable<Point3d> rhinoPoints)
        {
            return rhinoPoints.Select(pt => pt.ToBHoM());
        }
        /// <summary>
        /// Rhino stores a triangle as a quad whose C equals D, while BHoM marks a triangle with D =
        /// -1. For example, face (0,1,2,2) becomes (0,1,2,-1). ToRhino(Mesh) reverses this.
        /// </summary>
        public static BH.oM.Geometry.Face ToBHoM(this MeshFace rhinoFace)
        {
            if (rhinoFace.C == rhinoFace.D)
            {
                return BH.Engine.Geometry.Create.Face(rhinoFace.A, rhinoFace.B, rhinoFace.C, -1);
            }

            return BH.Engine.Geometry.Create.Face(rhinoFace.A, rhinoFace.B, rhinoFace.C, rhinoFace.D);
        }
        public static BH.oM.Geometry.Polyline ToBHoMPolyline(this Rhino.Geometry.Polyline rhinoPline)
        {
            return BH.Engine.Geometry.Create.Polyline(rhinoPline.ToList().ToBHoM().ToList());
        }
        /// <summary>
        /// Only the first two vertices are used and any others are ignored. An invalid polyline
        /// yields null.
        /// </summary>
        public static BH.oM.Geometry.Line ToBHoMLine(this Rhino.Geometry.Polyline rhinoPline)
        {
            if (!rhinoPline.IsValid)
                return null;

            return BH.Engine.Geometry.Create.Line(rhinoPline[0].ToBHoM(), rhinoPline[1].ToBHoM());
        }
        public static BH.oM.Geometry.Polygon ToBHoMPolygon(this Rhino.Geometry.Polyline rhinoPline)
        {
            return BH.Engine.Geometry.Create.Polygon(rhinoPline.ToList().ToBHoM().ToList());
        }
        public static BH.oM.Geometry.Mesh ToBHoM(this Rhino.Geometry.Mesh rhinoMesh)
        {
            // Vertex order is kept, so the A–D indices in bhomFaces still refer to the same
            // points.
            List<BH.oM.Geometry.Point> bhomPts = rhinoMesh.Vertices.ToPoint3dArray().ToBHoM().ToList();
            List<BH.oM.Geometry.Face> bhomFaces = rhinoMesh.Faces.Select(f => f.ToBHoM()).ToList();

            return BH.Engine.Geometry.Create.Mesh(bhomPts, bhomFaces);
        }

        public static BH.oM.Geometry.PolyCurve ToBHoM(this Rhino.Geometry.PolyCurve polyCurve)
        {
            // Each non-null segment goes through ToBHoM(Curve), so segments that are themselves
            // polycurves are converted recursively.
            Curve[] segments = polyCurve.DuplicateSegments();
            List<BH.oM.Geometry.ICurve> segmentsBhom = new List<BH.oM.Geometry.ICurve>();
            foreach (var segment in segments)
            {
                if (segment != null)
                    segmentsBhom.Add(segment.ToBHoM());
            }
            return BH.Engine.Geometry.Create.PolyCurve(segmentsBhom);
        }

        /// <summary>
        /// Unlike ToBHoM2DegreeCrv, there is no circle or two-point Line case here. A two-point
        /// polyline becomes a BHoM Polyline, and closure is read from the curve itself.
        /// </summary>
        public static BH.oM.Geometry.ICurve ToBHoM(this Curve rhinoCrv)
        {
            if (rhinoCrv.TryGetPolyline(out Rhino.Geometry.Polyline polyline))
            {
                if (!rhinoCrv.IsClosed)
                    return polyline.ToBHoMPolyline();
                else
                    return polyline.ToBHoMPolygon();
            }
            if (rhinoCrv is Rhino.Geometry.PolyCurve)
                return ((Rhino.Geometry.PolyCurve)rhinoCrv).ToBHoM();
            if (rhinoCrv.TryGetArc(out var arc))
                return arc.ToBHoM();

            return null;
        }
    }
}
