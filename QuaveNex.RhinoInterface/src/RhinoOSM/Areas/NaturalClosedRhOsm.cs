using QuaveNex.OSM.Models.OsmPolygon;
using Rhino;
using static QuaveNex.RhinoBhomInterop.ToRhinoInterop;

namespace QuaveNex.RhinoInterface.RhinoOSM.Areas
{
    internal class NaturalClosedRhOsm : RhinoOsm
    {
        public NaturalClosedRhOsm(NaturalClosedOsm osmInput, RhinoDoc doc) : base(doc)
        {
            // Natural areas go on their own Natural layer branch, with a sublayer per Type.
            _geometry = osmInput.Boundary.ToOSMRhino();
            
            var layerName = $"PELSATIX Map Import::Closed Ways::Natural::{osmInput.Type}";
            SetObjectAttributes(layerName, osmInput.Color, osmInput.Id);
        }
    }
}
