/*
 * User-facing prompts and tool instructions, kept as writable static strings rather than
 * constants, so they can be reassigned at runtime.
 */
namespace QuaveNex.RhinoInterface.Constants;

/// <summary>
/// Static Class contains strings used to produce messages that appear to user both in and on the screen.
/// </summary>
public static class UIMessages
{

    /// <summary>
    /// Short prompts asking the user to pick or draw a curve.
    /// </summary>
    public static string SelectRoadCrv = "Select a line, poyline or arc.";
    public static string DrawLine = "Draw a line";
    public static string DrawPolyline = "Draw a polyline";


    /// <summary>
    /// Longer per-tool instructions; an embedded \n breaks the text onto a second line wherever it
    /// is displayed.
    /// </summary>
    public static string RoadInstruction =
        "Select a centerline (a line, arc or polyline) and a road will be generated.\n Self intersecting curves are not accepted";

    public static string ChangeLandUseInstruction =
        "Select a landuse parcel and its use will be updated\nLanduse parcels are created when roads or study areas create enclosed regions.";

    public static string AddDividerInstruction =
        "Select an arc, line or polyline and it will split all roads and parcels";

    public static string AddBuildingInstruction =
        "Select a footprint curve or 3D closed object and it will be made a building. Already generated buildings will have its size edited";

    public static string AddStudyInstruction =
        "Select ONE closed curve (made of lines and arcs) and it will be used as the boundary for a study area ";

    /// <summary>
    /// Prompts for the Excel report: choosing an output location, then exporting.
    /// </summary>
    public static string SetExcelPathInstruction = "Select a location for excel output";
    public static string ExportExcelInstruction = "Export an excel report of the current project";
}
