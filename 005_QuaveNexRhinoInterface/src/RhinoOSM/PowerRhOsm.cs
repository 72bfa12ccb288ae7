using QuaveNex.OSM.Models.OsmPolyline;
using Rhino;

namespace QuaveNex.RhinoInterface.RhinoOSM
{
    public class PowerRhOsm : RhinoOsm
    {
        /// <summary>
        /// No geometry is set here, so AddToDocument always returns Guid.Empty for power ways.
        /// </summary>
        public PowerRhOsm(PowerOsm osmInput, RhinoDoc doc) : base(doc)
        {
            var layerName = $"PELSATIX Map Import::Open Ways::Power::{osmInput.Type}";
            SetObjectAttributes(layerName, osmInput.Color, osmInput.Id);
        }
    }
}
