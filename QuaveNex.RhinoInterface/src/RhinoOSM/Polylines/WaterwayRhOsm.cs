/*
 * Converts an OSM waterway centerline into Rhino geometry on a Waterways sublayer named by its
 * Type, and keeps the OSM id as a user string.
 */
using QuaveNex.OSM.Models.OsmPolyline;
using Rhino;
using static QuaveNex.RhinoBhomInterop.ToRhinoInterop;

namespace QuaveNex.RhinoInterface.RhinoOSM.Polylines
{
    public class WaterwayRhOsm : RhinoOsm
    {
        public WaterwayRhOsm(WaterwayOsm osmInput, RhinoDoc doc) : base(doc)
        {
            _geometry = osmInput.Centerline.ToOSMRhino();

            var layerName = $"PELSATIX Map Import::Open Ways::Waterways::{osmInput.Type}";
            SetObjectAttributes(layerName, osmInput.Color, osmInput.Id);
        }
    }
}
