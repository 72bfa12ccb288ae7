using QuaveNex.UI.Helpers;
using Rhino;
using Rhino.DocObjects;

namespace QuaveNex.UI.Constants;

/// <summary>
/// Each property is built anew on every read. Its layer is created or found in the document
/// active at that moment, so the index follows the document the user has open.
/// </summary>
public static class RhinoObjAttributeConstants
{
  /// <summary>
  /// The layer index comes from CreateOrGetLayerIndex on the divider layer path and colour.
  /// </summary>
  public static ObjectAttributes
    ParcelDividerGeometryAttributes => new ObjectAttributes
    {
      LayerIndex = LayerHelpers.CreateOrGetLayerIndex(RhinoDoc.ActiveDoc, LayerConstants.ParcelDividerLayer, LayerConstants.ParcelDividerColour)
    };

  public static ObjectAttributes
    RoadGeometryAttributes => new ObjectAttributes
    {
      LayerIndex = LayerHelpers.CreateOrGetLayerIndex(RhinoDoc.ActiveDoc, LayerConstants.RoadLayer, LayerConstants.RoadColour)
    };

  /// <summary>
  /// Building geometry goes on the Mass sublayer, not the parent Buildings layer.
  /// </summary>
  public static ObjectAttributes
    BuildingGeometryAttributes => new ObjectAttributes
    {
      LayerIndex = LayerHelpers.CreateOrGetLayerIndex(RhinoDoc.ActiveDoc, LayerConstants.BuildingMassLayer, LayerConstants.BuildingMassColour)
    };

  public static ObjectAttributes
    BuildingFloorPlateAttributes => new ObjectAttributes
    {
      LayerIndex = LayerHelpers.CreateOrGetLayerIndex(RhinoDoc.ActiveDoc, LayerConstants.BuildingFloorOutlineLayer, LayerConstants.BuildingFloorOutlineColour)
    };
}
