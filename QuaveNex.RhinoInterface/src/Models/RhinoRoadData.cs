/*
 * Holds a road centerline curve, its Rhino object id and a width, and converts them into core
 * TransitData. Create takes the width from the caller and rejects a width that AlmostZero reports
 * as zero, or a curve above degree 2. FromExisting also rejects self-intersecting curves. It then
 * takes the width from a road in the core model singleton that matches by CenterLineId, or,
 * failing that, from the object's layer; with neither, it returns null.
 */
using QuaveNex.Core.Pipeline.CreationData;
using QuaveNex.RhinoBhomInterop;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;
using System.Linq;
using AIQ.Primitives.Extensions;
using QuaveNex.Core.Models;
using QuaveNex.RhinoInterface.Helpers;
using Curve = Rhino.Geometry.Curve;

namespace QuaveNex.RhinoInterface.Models
{
    public class RhinoRoadData
    {
        public Curve Centerline;
        public System.Guid ID;
        public double RoadWidth;

        private RhinoRoadData(
            Curve centerline,
            System.Guid id,
            double roadWidth
        )
        {
            Centerline = centerline;
            ID = id;
            RoadWidth = roadWidth;
        }

        public static RhinoRoadData Create(RhinoObject obj, double roadWidth)
        {
            // A zero width or a non-curve object returns null before the degree is checked.
            if (roadWidth.AlmostZero() || !(obj.Geometry is Curve roadBaseCrv))
                return null;

            if (roadBaseCrv.Degree > 2)
                return null;

            return new RhinoRoadData(
                roadBaseCrv,
                obj.Id,
                roadWidth);
        }

        public static IEnumerable<RhinoRoadData> FromExisting(IEnumerable<RhinoObject> objs)
        {
            return objs.Select(x => FromExisting(x)).Where(x => x != null);
        }

        public static RhinoRoadData FromExisting(RhinoObject obj)
        {
            if (!(obj.Geometry is Curve curveGeom))
                return null;

            // A curve above degree 2, or one that intersects itself, is rejected.
            if (curveGeom.Degree > 2 ||
                Intersection.CurveSelf(curveGeom, 1e-06).Count > 0)
                return null;

            var existingRoad =
                CoreModelSingelton.Instance.Roads.Find(b => b.CenterLineId == obj.Id);

            // A width stored on the model road takes precedence over the layer, so a registered
            // road keeps its width even on a different layer.
            if (existingRoad != null)
                return new RhinoRoadData(curveGeom, obj.Id, existingRoad.Width);

            // The layer lookup is the fallback for curves not yet registered as roads; its width
            // result is cast to double.
            if (LayerHelpers.TryGetRoadDetailsFromObjectLayer(obj, out var width))
                return new RhinoRoadData(curveGeom, obj.Id, (double)width);

            return null;
        }

        public static IEnumerable<TransitData> ToCoreModelCreationData(IEnumerable<RhinoRoadData> rhinoData)
        {
            // The conversion is deferred by Select and runs when the result is enumerated.
            return rhinoData.Select(d => d.ToCoreModelCreationData());
        }

        public TransitData ToCoreModelCreationData()
        {
            // Curves reaching here have degree 2 or lower, since both factories refuse higher
            // degrees.
            return new TransitData(Centerline.ToBHoM2DegreeCrv(), ID, RoadWidth);
        }
    }
}
