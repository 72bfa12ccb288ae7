/*
 * Shared object attributes that put divider, road, building mass and floor-plate geometry on their
 * layers. Each layer index is looked up, creating the layer if needed, during static
 * initialisation, against the document active at that moment.
 */
using QuaveNex.RhinoInterface.Helpers;
using Rhino;
using Rhino.DocObjects;

namespace QuaveNex.RhinoInterface.Constants;
public static class RhinoObjAttributeConstants
{
    /// <summary>
    /// One shared instance per field: changing its properties alters the attributes for every later
    /// use of that field.
    /// </summary>
    public static ObjectAttributes ParcelDividerGeometryAttributes = new()
    {
        LayerIndex = LayerHelpers
            .CreateOrGetLayerIndex(
                RhinoDoc.ActiveDoc,
                LayerConstants.ParcelDividerLayer,
                LayerConstants.ParcelDividerColour)
    };
    public static ObjectAttributes RoadGeometryAttributes = new()
    {
        LayerIndex = LayerHelpers
            .CreateOrGetLayerIndex(
                RhinoDoc.ActiveDoc,
                LayerConstants.RoadLayer,
                LayerConstants.RoadColour)
    };

    public static ObjectAttributes BuildingGeometryAttributes = new()
    {
        LayerIndex = LayerHelpers
            .CreateOrGetLayerIndex(
                RhinoDoc.ActiveDoc,
                LayerConstants.BuildingMassLayer,
                LayerConstants.BuildingMassColour)
    };
    public static ObjectAttributes BuildingFloorPlateAttributes = new()
    {
        LayerIndex = LayerHelpers
            .CreateOrGetLayerIndex(
                RhinoDoc.ActiveDoc,
                LayerConstants.BuildingFloorOutlineLayer,
                LayerConstants.BuildingFloorOutlineColour)
    };

}
