/*
 * Holds a Rhino curve and its object Id for a divider, and converts them to core DividerData with
 * the curve turned into a BHoM curve. The factories accept only curves of degree below 3, open or
 * closed, and return null otherwise. The list overload drops those nulls lazily.
 */
using QuaveNex.Core.Models;
using QuaveNex.Core.Pipeline.CreationData;
using Rhino.DocObjects;
using Rhino.Geometry;
using ts = QuaveNex.UI.RhinoBHoMInterop;

namespace QuaveNex.UI.Models;
public class RhinoDividerData
{
    public Guid ID { get;  }

    public Curve Curve;

    //abstracting away RH objects from Core
    private RhinoDividerData(Curve curve, Guid id)
    {
        Curve = curve;
        ID = id;
    }

    private static bool ValidateInput(RhinoObject obj)
    {
        //make sure the right geometry, etc
        var curve = obj.Geometry as Rhino.Geometry.Curve; 
        return curve != null && curve.Degree < 3;
    }

    public static IEnumerable<RhinoDividerData>Create(IEnumerable<RhinoObject> objs)
    {
        return objs
            .Select(obj => Create(obj))
            .Where(x => x != null);
    }

    public static RhinoDividerData? Create(RhinoObject obj)
    {
        if (!ValidateInput(obj)) return null;

        var curve = obj.Geometry as Rhino.Geometry.Curve;

        // The null-forgiving operator relies on ValidateInput having confirmed that the geometry
        // is a curve.
        return new RhinoDividerData(curve!, obj.Id);
    }



    public static IEnumerable<DividerData> ToCoreModelData(IEnumerable<RhinoDividerData> rhinoData)
    {
        // Lazy; each conversion runs only when the result is enumerated.
        return rhinoData.Select(d => d.ToCoreModelData());
    }

    public DividerData ToCoreModelData()
    {
        //wrap it up and return it converting everything to bhom data types
        return new DividerData(
            ts.ToBHoMExtensions.ToBHoM2DegreeCrv(Curve),
            ID
            );
    }
}
