/*
 * Two ready-made templates share a 12-wide footprint starting 2 off the X axis. One is 18 deep
 * with 3 floors, the other 58 deep with 20 floors, both at 3.6 per floor and frontage 20.
 */
using QuaveNex.BHoM.Geometry.Models;
using BH.Engine.Geometry;

namespace QuaveNex.Core.Factories.Models
{
    public static class SampleBuildingDefinition
    {
        public static BuildingDefinition DetachedHouse = BuildingDefinition.FromFootprint(
                Create.PolyCurve(new[] { new Rectangle(Create.Point(-6, 2, 0), Create.Point(6, 20, 0)) }),
                3, 3.6, 20);

        public static BuildingDefinition HugeMansion = BuildingDefinition.FromFootprint(
               Create.PolyCurve(new[] { new Rectangle(Create.Point(-6, 2, 0), Create.Point(6, 60, 0)) }),
               20, 3.6, 20);
    }
}
