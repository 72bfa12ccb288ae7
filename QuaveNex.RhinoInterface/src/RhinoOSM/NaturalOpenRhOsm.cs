/*
 * Converts an OSM natural open way into Rhino geometry on a Natural sublayer named by its Type,
 * and keeps the OSM id as a user string.
 */
using QuaveNex.OSM.Models.OsmPolyline;
using Rhino;
using static QuaveNex.RhinoBhomInterop.ToRhinoInterop;

namespace QuaveNex.RhinoInterface.RhinoOSM
{
    public class NaturalOpenRhOsm : RhinoOsm
    {
        public NaturalOpenRhOsm(NaturalOpenOsm osmInput, RhinoDoc doc) : base(doc)
        {
            var layerName = $"PELSATIX Map Import::Open Ways::Natural::{osmInput.Type}";

            _geometry = osmInput.Centerline.ToOSMRhino();
            SetObjectAttributes(layerName, osmInput.Color, osmInput.Id);
        }
    }
}
