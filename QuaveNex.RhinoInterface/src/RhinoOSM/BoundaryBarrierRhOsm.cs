/*
 * Converts an OSM boundary or barrier centerline into Rhino geometry on an open-ways sublayer
 * named by its Type, and keeps the OSM id as a user string.
 */
using QuaveNex.OSM.Models.OsmPolyline;
using Rhino;
using static QuaveNex.RhinoBhomInterop.ToRhinoInterop;

namespace QuaveNex.RhinoInterface.RhinoOSM
{
    public class BoundaryBarrierRhOsm : RhinoOsm
    {
        public BoundaryBarrierRhOsm(BoundaryBarrierOsm osmInput, RhinoDoc doc) : base(doc)
        {
            var layerName = $"PELSATIX Map Import::Open Ways::Boundary/Barrier::{osmInput.Type}";

            _geometry = osmInput.Centerline.ToOSMRhino();
            SetObjectAttributes(layerName, osmInput.Color, osmInput.Id);
        }
    }
}
