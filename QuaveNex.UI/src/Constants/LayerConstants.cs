using System.Drawing;
using QuaveNex.UI.Helpers;
using static QuaveNex.UI.Constants.LayerConstants;
using static QuaveNex.UI.Constants.RHGeneralConstants;

namespace QuaveNex.UI.Constants;

/// <summary>
/// Layer paths use Rhino's "::" separator, so every layer below nests under MainLayer in the layer
/// tree.
/// </summary>
public static class LayerConstants
{
    #region RhinoDoc groupNames        
    public const string MainLayer = "QuaveNex";
    public const string _Sep_ = "::";
    /// <summary>
    /// Built with _Sep_; gives "QuaveNex::Study Area". Static rather than const, so it is
    /// evaluated at type initialisation.
    /// </summary>
    public static string StudyAreaLayer = $"{MainLayer}{_Sep_}Study Area";

    /// <summary>
    /// Const, so the Footprint, Floor Plate Outline and Mass paths can all extend it; e.g.
    /// "QuaveNex::Buildings::Mass".
    /// </summary>
    public const string BuildingLayer = $"{MainLayer}::Buildings";
    public static string BuildingFootprintLayer = $"{BuildingLayer}::Footprint";
    public static string BuildingFloorOutlineLayer = $"{BuildingLayer}::Floor Plate Outline";
    public static string BuildingMassLayer = $"{BuildingLayer}::Mass";
    public const string ParcelsLayer = $"{MainLayer}::Parcels";
    public const string RoadLayer = $"{MainLayer}::Roads";
    public const string RoadOutlineLayer = $"{RoadLayer}::Outline";
    public const string RoadCLLayer = $"{RoadLayer}::CL";
    public const string RoadROWLayer = $"{RoadLayer}::RoW";
    public const string ParcelDividerLayer = $"{MainLayer}::ParcelDivider";

    /// <summary>
    /// -1 is the index Rhino uses for "no layer".
    /// </summary>
    public const int DefaultLayerIndex = -1;
    #endregion

    #region Colors
    /// <summary>
    /// Mutable statics, so a change affects only layers created after it.
    /// </summary>
    public static Color RoadColour = Color.Black;
    public static Color BuildingMassColour = Color.LightGray;
    public static Color BuildingFloorOutlineColour = Color.DarkGray;
    public static Color BuildingFootprintColour = Color.DarkRed;
    public static Color StudyAreaColour = Color.IndianRed;
    public static Color ParcelDividerColour = Color.DarkViolet;
    #endregion

}
