/*
 * Turns an OSM power way's centerline into a Rhino curve on a Power sublayer named after its Type,
 * with its color and OSM id.
 */
using QuaveNex.OSM.Models.OsmPolyline;
using Rhino;
using static QuaveNex.RhinoBhomInterop.ToRhinoInterop;

namespace QuaveNex.RhinoInterface.RhinoOSM
{
    public class PowerRhOsm : RhinoOsm
    {
        public PowerRhOsm(PowerOsm osmInput, RhinoDoc doc) : base(doc)
        {
            var layerName = $"PELSATIX Map Import::Open Ways::Power::{osmInput.Type}";
            _geometry = osmInput.Centerline.ToOSMRhino();
            SetObjectAttributes(layerName, osmInput.Color, osmInput.Id);
        }
    }
}
