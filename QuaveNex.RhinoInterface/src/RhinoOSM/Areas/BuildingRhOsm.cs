/*
 * Turns an OSM building footprint into a capped Rhino extrusion, with attributes that place it on
 * a fixed buildings layer and keep the OSM id as a user string. The height comes from the first
 * available of: the explicit height, the level count times the default storey height, or a
 * randomised default. AddToDocument in the base class skips a null geometry.
 */
using System;
using QuaveNex.OSM.Models.OsmPolygon;
using Rhino;
using Rhino.Geometry;
using static QuaveNex.RhinoBhomInterop.ToRhinoInterop;

namespace QuaveNex.RhinoInterface.RhinoOSM.Areas
{
    public class BuildingRhOsm : RhinoOsm
    {
        private readonly double _defaultStoreyHeight;
        private readonly int _defaultLevels;
        public Guid RhinoId { get; private set; } = Guid.Empty;

        public BuildingRhOsm(BuildingOsm osmInput, RhinoDoc doc, double defaultStoreyHeight = 3.5, int defaultLevels = 4)
            : base(doc)
        {
            _defaultStoreyHeight = defaultStoreyHeight;
            _defaultLevels = defaultLevels;
            _geometry = BuildGeometry(osmInput);

            SetObjectAttributes("PELSATIX Map Import::Closed Ways::Buildings", osmInput.Color, osmInput.Id);
        }

        private Extrusion BuildGeometry(BuildingOsm osmInput)
        {
            // Only the final fallback uses this factor; for example, 3.5 × 4 × 1.1 gives 15.4.
            var storeyHeightVariation = new Random().NextDouble() * 0.4 + 0.8; // Generates a value between 0.8 and 1.2

            double extrusionHeight;

            if (osmInput.Height.HasValue)
            {
                extrusionHeight = osmInput.Height.Value;
            }
            else if (osmInput.Levels.HasValue)
            {
                // No variation is applied here; 5 levels at the default 3.5 give 17.5.
                extrusionHeight = osmInput.Levels.Value * _defaultStoreyHeight;
            }
            else
            {
                extrusionHeight = _defaultStoreyHeight * _defaultLevels * storeyHeightVariation;
            }
            
            var boundaryCurve = osmInput.Boundary.ToOSMRhino();

            // A failed boundary conversion leaves the geometry null, and AddToDocument then
            // returns Guid.Empty without adding anything.
            return boundaryCurve == null ? null : Extrusion.Create(boundaryCurve, Plane.WorldXY, extrusionHeight, true);
        }
    }
}
