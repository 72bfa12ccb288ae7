/*
 * Adds an OSM place boundary as a plain outline curve, with no surface or extrusion, and sets its
 * Place layer, color and OSM id.
 */
using System;
using QuaveNex.OSM.Models.OsmPolygon;
using Rhino;
using static QuaveNex.RhinoBhomInterop.ToRhinoInterop;

namespace QuaveNex.RhinoInterface.RhinoOSM.Areas
{
    internal class MiscRhOsm : RhinoOsm
    {
        public Guid RhinoId { get; private set; } = Guid.Empty;

        public MiscRhOsm(MiscOsm osmInput, RhinoDoc doc) : base(doc)
        {
            // The boundary curve is kept as an outline, not a surface.
            _geometry = osmInput.Boundary.ToOSMRhino();
            SetObjectAttributes("PELSATIX Map Import::Closed Ways::Place", osmInput.Color, osmInput.Id);
        }
    }
}
