/*
 * Turns the JSON text from the HTML UI into a handler object. The text is parsed once, and its
 * messageType field is matched case-insensitively against TypeOfMessage. The matching entry of the
 * class table then decides which concrete message class Newtonsoft fills from the same body. Every
 * failure throws with the received text included.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuaveNex.RhinoInterface.HTML_UI.MessagesFromUI;
using QuaveNex.RhinoInterface.HTML_UI.MessageToUI;

namespace QuaveNex.RhinoInterface.HTML_UI.HtmlCommsClasses
{
    /// <summary>
    /// Reads a message from the UI: its messageType (name or number, any case) picks the class the
    /// body is read into.
    /// </summary>
    public static class MessageConverter
    {
        /// <summary>
        /// A new TypeOfMessage member also needs an entry here; without one, its messages are
        /// rejected at the lookup below.
        /// </summary>
        static readonly Dictionary<TypeOfMessage, Type> _messageClasses = new()
        {
            [TypeOfMessage.Landuse] = typeof(ChangeParcelLanduseMessage),
            [TypeOfMessage.Building] = typeof(BuildingMessage),
            [TypeOfMessage.Divider] = typeof(DividerMessage),
            [TypeOfMessage.LanduseListEdit] = typeof(LanduseListEditMessage),
            [TypeOfMessage.PickFile] = typeof(PickFileMessage),
            [TypeOfMessage.AutoBuilding] = typeof(AutoBuildingMessage),
            [TypeOfMessage.ExportExcel] = typeof(ExportExcel),
            [TypeOfMessage.ExportExcelPathSelection] = typeof(ExportExcelPathSelection),
            [TypeOfMessage.ModelState] = typeof(CurrentModelStateMessage),
            [TypeOfMessage.ToolSelection] = typeof(ToolSelectionMessage),
            [TypeOfMessage.ReadOsm] = typeof(ReadOsmMessage),
            [TypeOfMessage.Undo] = typeof(UndoMessage),
            [TypeOfMessage.Redo] = typeof(RedoMessage),
        };

        public static IMessageFromUI<IMessageToUI> ConvertJsonToMessage(string json)
        {
            JObject body;
            try { body = JObject.Parse(json); }
            catch (JsonReaderException) { throw new Exception($"Not a message from the UI: {json}"); }

            string typeName = body.GetValue("messageType", StringComparison.OrdinalIgnoreCase)?.ToString();
            // Enum.TryParse also accepts numeric strings, including numbers outside the enum, so
            // IsDefined rejects values such as 999. A missing messageType field gives a null name,
            // which makes TryParse fail.
            if (!Enum.TryParse(typeName, true, out TypeOfMessage type) || !Enum.IsDefined(type))
                throw new Exception($"Not a message from the UI (messageType '{typeName}'): {json}");
            if (!_messageClasses.TryGetValue(type, out Type messageClass))
                throw new Exception($"No message class handles messageType {type}");

            return (IMessageFromUI<IMessageToUI>)body.ToObject(messageClass);
        }
    }
}
