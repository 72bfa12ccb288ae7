/*
 * Wraps a Rhino curve and its object id as a divider and turns it into core DividerData. Create
 * accepts any curve object below degree 3, while FromExisting accepts a curve only if its id is
 * already in the core model's Dividers list. Both collection overloads drop objects that produce
 * null.
 */
using QuaveNex.Core.Pipeline.CreationData;
using QuaveNex.RhinoBhomInterop;
using Rhino.DocObjects;
using Rhino.Geometry;
using QuaveNex.Core.Models;
using System.Linq;
using System.Collections.Generic;

namespace QuaveNex.RhinoInterface.Models
{
    public class RhinoDividerData
    {
        public Curve Curve;
        public System.Guid ID { get; }

        private RhinoDividerData(Curve curve, System.Guid id)
        {
            Curve = curve;
            ID = id;
        }

        private static bool ValidateInput(RhinoObject obj)
        {
            if (!(obj.Geometry is Curve parcelDividerCurve)) 
                return false;

            // Lines and degree-2 curves pass; cubic and higher-degree curves give false.
            // FromExisting does not apply this check.
            return parcelDividerCurve.Degree < 3;
        }

        public static IEnumerable<RhinoDividerData> FromExisting(IEnumerable<RhinoObject> objs)
        {
            return objs.Select(obj => FromExisting(obj)).Where(x => x != null);
        }

        public static RhinoDividerData FromExisting(RhinoObject obj)
        {
            if (!(obj.Geometry is Curve addedParcelDivider))
                return null;

            var divider = CoreModelSingelton.Instance.Dividers.Find(d => d.Id == obj.Id);

            return divider == null ? null : new RhinoDividerData(addedParcelDivider, obj.Id);
        }

        public static IEnumerable<RhinoDividerData> Create(IEnumerable<RhinoObject> objs)
        {
            return objs.Select(obj => Create(obj)).Where(x => x != null);
        }

        public static RhinoDividerData Create(RhinoObject obj)
        {
            // ValidateInput has already confirmed the geometry is a Curve, so the as-cast yields a
            // Curve here.
            return !ValidateInput(obj) ? null : new RhinoDividerData(obj.Geometry as Curve, obj.Id);
        }

        public static IEnumerable<DividerData> ToCoreModelData(IEnumerable<RhinoDividerData> rhinoData)
        {
            // LINQ Select is deferred, so each DividerData is built only when the result is
            // enumerated.
            return rhinoData.Select(d => d.ToCoreModelData());
        }

        public DividerData ToCoreModelData()
        {
            // The curve is converted through ToBHoM2DegreeCrv.
            return new DividerData(Curve.ToBHoM2DegreeCrv(), ID);
        }
    }
}
