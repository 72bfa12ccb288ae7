/*
 * Converts an OSM transit centerline into Rhino geometry. Its own SetObjectAttributes nests the
 * layer by Type, SubType and width, and stores the OSM id as a user string.
 */
using QuaveNex.OSM.Models.OsmPolyline;
using Rhino;
using Rhino.DocObjects;
using static QuaveNex.RhinoBhomInterop.ToRhinoInterop;

namespace QuaveNex.RhinoInterface.RhinoOSM.Polylines
{
    public class TransitRhOsm : RhinoOsm
    {
        public TransitRhOsm(TransitOsm osmInput, RhinoDoc doc) : base(doc)
        {
            _geometry = osmInput.Centerline.ToOSMRhino();
            SetObjectAttributes(osmInput);
        }

        private void SetObjectAttributes(TransitOsm osmInput)
        {
            // A width of 7 gives a final layer segment of "7", and a missing width gives "xx", so
            // unknown widths share one layer.
            string width = osmInput.Width == null ? "xx" : osmInput.Width.Value.ToString();

            var layerName = $"PELSATIX Map Import::Open Ways::Transit::{osmInput.Type}::{osmInput.SubType}::{width}";

            // Unlike the base method, no colour is passed when the layer is created or looked up.
            var layerIndex = Helpers.LayerHelpers.CreateOrGetLayerIndex(_doc, layerName);
            _attributes = new ObjectAttributes
            {
                LayerIndex = layerIndex
            };
            _attributes.SetUserString("OsmId", osmInput.Id?.ToString() ?? string.Empty);
        }
    }
}
