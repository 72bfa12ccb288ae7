/*
 * Two enumerations: the starting points for building generation, including None and WithinParcel,
 * and the modelling tools, ending with None.
 */
namespace QuaveNex.RhinoInterface.Constants;

public static class Enums
{
    public enum BuildingGeneratorStartPoint
    {
        Footprint,
        Mass,
        None,
        WithinParcel
    }

    public enum ModellingTool
    {
        Transit,
        Dividers,
        LandUse,
        Building,
        Zones,
        Export,   
        Parking,
        AutoBuilding,
        None
    };
}
