/*
 * Holds a road centerline curve, its object Id and a width, and converts them to core TransitData.
 * Create takes the width from the caller and rejects a near-zero width, non-curves and curves
 * above degree 2. FromExisting applies the same geometry checks but takes the width from the core
 * road whose CenterLineId matches the object. The list overloads are lazy and drop null results.
 */
using QuaveNex.Core.Extensions;
using QuaveNex.Core.Models;
using QuaveNex.Core.Pipeline.CreationData;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using ts = QuaveNex.UI.RhinoBHoMInterop;

namespace QuaveNex.UI.Models;
public class RhinoRoadData
{
    public Curve Centerline; 
    public Guid ID;
    public double RoadWidth;

    //abstracting away RH objects from Core
    private RhinoRoadData(Curve centerline, Guid id, double roadWidth)
    {
        Centerline = centerline;
        ID = id;
        RoadWidth = roadWidth;
    }

    public static RhinoRoadData? Create(RhinoObject obj, double roadWidth)
    {
        //make sure the right geometry, etc
        Curve? curve;
        // Widths within 0.00001 of zero are rejected before the geometry is even inspected.
        if(roadWidth.AlmostEquals(0.0, 0.00001))
        {
            return null;
        }
        else if((curve = obj.Geometry as Curve) == null)
        {
            return null;
        }
        if (curve.Degree > 2) return null;

        return new RhinoRoadData(curve, obj.Id, roadWidth);
    }

    public static IEnumerable<RhinoRoadData> FromExisting(IEnumerable<RhinoObject> objs)
    {
        return objs
            .Select(x => FromExisting(x))
            .Where(x => x != null);
    }

    public static RhinoRoadData? FromExisting(RhinoObject obj)
    {
        if (obj.Geometry is not Curve curve) return null;

        if(curve.Degree > 2)
        {
            // Curves above degree 2 are dropped, as in Create, whether or not they intersect
            // themselves.
            return null;
        }

        // Curves without a registered road give null, so only centerlines already known to the
        // core model pass.
        Road? road = CoreModel.Roads.Find(b => b.CenterLineId == obj.Id);

        return road == null ? null : new RhinoRoadData(curve, obj.Id, road.Width);
    }

    public static IEnumerable<TransitData> ToCoreModelCreationData(IEnumerable<RhinoRoadData> rhinoData)
    {
        // Each element converts on enumeration, not here.
        return rhinoData.Select(d => d.ToCoreModelCreationData());
    }

    public TransitData ToCoreModelCreationData()
    {
        //wrap it up and return it converting everything to bhom data types
        return new TransitData(
            ts.ToBHoMExtensions.ToBHoM2DegreeCrv(Centerline),
            ID,
            RoadWidth
            );
    }
}
