/*
 * Builds a planar Brep from an OSM land parcel boundary and places it on a landuse sublayer named
 * by the parcel's Type.
 */
using System.Linq;
using QuaveNex.OSM.Models.OsmPolygon;
using Rhino;
using Rhino.Geometry;
using static QuaveNex.RhinoBhomInterop.ToRhinoInterop;

namespace QuaveNex.RhinoInterface.RhinoOSM.Areas
{
    internal class LandParcelRhOsm : RhinoOsm
    {
        public LandParcelRhOsm(LandParcelOsm osmInput, RhinoDoc doc) : base(doc)
        {
            var geomCurve = osmInput.Boundary.ToOSMRhino();
            // Only the first Brep is kept; a null or empty result leaves the geometry null.
            _geometry = Brep.CreatePlanarBreps(geomCurve, 1e-05)?.FirstOrDefault();
            var layerName = $"PELSATIX Map Import::Closed Ways::Landuse::{osmInput.Type}";

            SetObjectAttributes(layerName, osmInput.Color, osmInput.Id);
        }
    }
}
