using QuaveNex.RhinoInterface.Constants;
using QuaveNex.RhinoInterface.HTML_UI.MessageToUI;

namespace QuaveNex.RhinoInterface.HTML_UI.MessagesFromUI;


/// <summary>
/// A message that has been recieved into the plugin from the UI.
/// </summary>
public interface IMessageFromUI<out T> where T: IMessageToUI

{
    /// <summary>
    /// Message Type.  A member of the enum.
    /// </summary>
    TypeOfMessage MessageType { get; init; }

    /// <summary>
    /// Handles the received message and returns the reply to send to the UI; the out variance
    /// allows it to be used as the interface type for any reply.
    /// </summary>
    T HandleMessage();
}

/// <summary>
/// Type of message received into from the UI.
/// </summary>
public enum TypeOfMessage
{
    /// <summary>
    /// Message pertaining to transit nodes.
    /// </summary>
    Transit,
    /// <summary>
    /// Message pertaining to land use parcels.
    /// </summary>
    Landuse,
    /// <summary>
    /// Message pertaining to buildings.
    /// </summary>
    Building,
    /// <summary>
    /// Message pertaining to dividers.
    /// </summary>
    Divider,
    /// <summary>
    /// Message pertaining to zones.
    /// </summary>
    Zone,
    /// <summary>
    /// Message containing selection of new a tool.
    /// </summary>
    ToolSelection,
    /// <summary>
    /// Message containing modifications to the list of landuses and their properties.
    /// </summary>
    LanduseListEdit,
    /// <summary>
    /// Message containing request to read an osm XML file.
    /// </summary>
    ReadOsm,
    /// <summary>
    /// Message containing request to pick a file.
    /// </summary>
    PickFile,
    /// <summary>
    ///Message to start to generate building within a parcel.
    /// </summary>
    AutoBuilding,
    /// <summary>
    /// Message indicrates that web socket has been open connected.
    /// </summary>
    WebSocketConnected,
    /// <summary>
    /// Message to demand export excel.
    /// </summary>
    ExportExcel,
    /// <summary>
    /// Message to demand a folder path for export.
    /// </summary>
    ExportExcelPathSelection,
    /// <summary>
    /// Message for command undo
    /// </summary>
    Undo,
    /// <summary>
    /// Message for command redo.
    /// </summary>
    Redo,
    /// <summary>
    /// Message containing all model state as a list of objects.
    /// </summary>
    ModelState
}
