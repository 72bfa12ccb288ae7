/*
 * Converts Rhino geometry into BHoM geometry, building each BHoM object through
 * BH.Engine.Geometry.Create from converted points. Curves are classified by trying polyline, arc
 * and polycurve shapes. Polycurves convert segment by segment through the general curve converter,
 * which calls back into the polycurve converter when a segment is itself a polycurve. A curve that
 * matches none of these shapes yields null instead of an exception.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace QuaveNex.UI.RhinoBHoMInterop
{
    public static class ToBHoMExtensions
    {
        /// <summary>
        /// Polyline is tested first, so a curve that reduces to straight segments, a PolyCurve of
        /// lines included, becomes a Polygon when closed or a Polyline when open. Arcs and other
        /// polycurves come next, and anything else returns null.
        /// </summary>
        public static BH.oM.Geometry.ICurve ToBHoM2DegreeCrv(this Rhino.Geometry.Curve rhinoCrv)
        {
            if (rhinoCrv.TryGetPolyline(out Polyline pline))
            {
                if (pline.IsClosed)
                {
                    return pline.ToBHoMPolygon();
                }
                return pline.ToBHoMPolyline();
            }
            if (rhinoCrv.TryGetArc(out Rhino.Geometry.Arc arc))
            {
                return arc.ToBHoM();
            }
            if (rhinoCrv is PolyCurve pCrv)
            {
                return pCrv.ToBHoM();
            }
            return null;
        }
        public static BH.oM.Geometry.Arc ToBHoM(this Rhino.Geometry.Arc rhinoArc)
        {
            // Rebuilds the arc from its start, mid and end points, which fix the single circle
            // through the three.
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
        public static BH.oM.Geometry.Face ToBHoM(this Rhino.Geometry.MeshFace rhinoFace)
        {
            // Rhino marks a triangle by repeating C as D. BHoM takes -1 as D for a triangle, which
            // ToRhinoInterop turns back into a three-index face.
            if (rhinoFace.C == rhinoFace.D)
            {
                return BH.Engine.Geometry.Create.Face(rhinoFace.A, rhinoFace.B, rhinoFace.C, -1);
            }
            else
            {

                return BH.Engine.Geometry.Create.Face(rhinoFace.A, rhinoFace.B, rhinoFace.C, rhinoFace.D);
            }
        }

        public static BH.oM.Geometry.Polyline ToBHoMPolyline(this Rhino.Geometry.Polyline rhinoPline)
        {
            return BH.Engine.Geometry.Create.Polyline(rhinoPline.ToList().ToBHoM().ToList());
        }

        public static BH.oM.Geometry.Polygon ToBHoMPolygon(this Rhino.Geometry.Polyline rhinoPline)
        {
            return BH.Engine.Geometry.Create.Polygon(rhinoPline.ToList().ToBHoM().ToList());
        }

        public static BH.oM.Geometry.Mesh ToBHoM(this Rhino.Geometry.Mesh rhinoMesh)
        {
            // Vertex order is kept, so the face indices copied below still point at the same
            // vertices.
            var vertices = rhinoMesh.Vertices.ToPoint3dArray().ToBHoM().ToList();
            var faces = rhinoMesh.Faces.Select(f => f.ToBHoM()).ToList();
            return BH.Engine.Geometry.Create.Mesh(vertices, faces);
        }

        public static BH.oM.Geometry.PolyCurve ToBHoM(this Rhino.Geometry.PolyCurve polyCurve)
        {
            // Each segment is converted on its own; null segments are skipped. A segment that does
            // not convert, such as a free-form spline, makes the whole result null.
            var curves = polyCurve.DuplicateSegments();
            var bhomCurves = new List<BH.oM.Geometry.ICurve>();
            foreach (var crv in curves)
            {
                if (crv == null)
                {
                    continue;
                }
                var bhomCrv = crv.ToBHoM();
                if (bhomCrv == null)
                {
                    return null;
                }
                bhomCurves.Add(bhomCrv);
            }
            return BH.Engine.Geometry.Create.PolyCurve(bhomCurves);

        }

        /// <summary>
        /// Unlike ToBHoM2DegreeCrv, a closed polyline comes back as a Polyline, not a Polygon, and
        /// a PolyCurve is tried before an arc.
        /// </summary>
        public static BH.oM.Geometry.ICurve ToBHoM(this Rhino.Geometry.Curve rhinoCrv)
        {
            if (rhinoCrv.TryGetPolyline(out Polyline pline))
            {
                return pline.ToBHoMPolyline();
            }
            if (rhinoCrv is PolyCurve pCrv)
            {
                return pCrv.ToBHoM();
            }
            if (rhinoCrv.TryGetArc(out Rhino.Geometry.Arc arc))
            {
                return arc.ToBHoM();
            }
            return null;
        }



    }

}
