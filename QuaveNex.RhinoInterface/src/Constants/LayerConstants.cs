/*
 * Full Rhino layer paths for the modelling tree and the map-import tree, each built by joining
 * names with a separator, plus colours for those layers. Child paths are composed from parent
 * constants, so renaming a parent renames every path beneath it.
 */
using System.Drawing;

namespace QuaveNex.RhinoInterface.Constants
{
    public static class LayerConstants
    {
        public const string MainModellingLayer = "AIQ Urban Model";
        /// <summary>
        /// Rhino separates parent and child names in a full layer path with this; RoadCLLayer, for
        /// example, becomes "AIQ Urban Model::Roads::CL".
        /// </summary>
        public const string _Sep_ = "::";
        public const string BuildingLayer = MainModellingLayer + _Sep_ + "Buildings";
        public const string ParcelsLayer = MainModellingLayer + _Sep_ + "Parcels";
        public const string RoadLayer = MainModellingLayer + _Sep_ + "Roads";
        public const string RoadOutlineLayer = RoadLayer + _Sep_ + "Outline";
        public const string RoadCLLayer = RoadLayer + _Sep_ + "CL";
        public const string RoadROWLayer = RoadLayer + _Sep_ + "RoW";
        public const string ParcelDividerLayer = MainModellingLayer + _Sep_ + "ParcelDivider";
        public const int DefaultLayerIndex = -1;
        

        public const string MainOSMLayer = "AIQ Map Import";
        public const string ClosedOSMWays = MainOSMLayer + _Sep_ + "Closed Ways";
        public const string OpenOSMWays = MainOSMLayer + _Sep_ + "Open Ways";
        public const string LanduseOsmLayer = ClosedOSMWays + _Sep_ + "Landuse";
        public const string BuildingOsmLayer = ClosedOSMWays + _Sep_ + "Buildings";
        public const string NaturalOsmClosedOsmLayer = ClosedOSMWays + _Sep_ + "Natural";
        public const string MiscOsmLayer = ClosedOSMWays + _Sep_ + "Place";

        /// <summary>
        /// The slash belongs to a single layer name, not a separator, so this path has three
        /// levels.
        /// </summary>
        public const string BoundaryOsmLayer = OpenOSMWays + _Sep_ + "Boundary/Barrier";
        public const string NaturalOsmOpenLayer = OpenOSMWays + _Sep_ + "Natural";
        public const string PowerOsmLayer = OpenOSMWays + _Sep_ + "Power";
        public const string TransitOsmLayer = OpenOSMWays + _Sep_ + "Transit";
        public const string WaterwayOsmLayer = OpenOSMWays + _Sep_ + "Waterways";

        /// <summary>
        /// Unlike the const paths above, these are writable static fields, so an assignment at
        /// runtime changes the path used from then on.
        /// </summary>
        public static string StudyAreaLayer = MainModellingLayer + _Sep_ + "Study Area";
        public static string BuildingFootprintLayer = BuildingLayer + _Sep_ + "Footprint";
        public static string BuildingFloorOutlineLayer = BuildingLayer + _Sep_ + "Floor Plate Outline";
        public static string BuildingMassLayer = BuildingLayer + _Sep_ + "Mass";

        /// <summary>
        /// Colours supplied alongside layer paths when layers are created or looked up through
        /// LayerHelpers.
        /// </summary>
        public static Color RoadColour = Color.Black;
        public static Color BuildingMassColour = Color.LightGray;
        public static Color BuildingFloorOutlineColour = Color.DarkGray;
        public static Color BuildingFootprintColour = Color.DarkRed;
        public static Color StudyAreaColour = Color.IndianRed;
        public static Color ParcelDividerColour = Color.DarkViolet;
        
    }
}
