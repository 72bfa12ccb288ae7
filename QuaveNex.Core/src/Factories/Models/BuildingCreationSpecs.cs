/*
 * Carries a footprint, its area and a floor count for building creation; the area is stored as
 * given and is not computed from the curve.
 */
using BH.oM.Geometry;

namespace QuaveNex.Core.Factories.Models
{
    public class BuildingCreationSpecs
    {
        public PolyCurve FootPrint { get; set; }
        public double FootprintArea { get; set; }
        public int FloorCount { get; set; }

        public BuildingCreationSpecs(PolyCurve footPrint, double footprintArea, int floorCount)
        {
            FootPrint = footPrint;
            FootprintArea = footprintArea;
            FloorCount = floorCount;
        }
    }
}
