/*
 * Message for the UI that carries nothing but its fixed type name.
 */
namespace QuaveNex.RhinoInterface.HTML_UI.MessageToUI
{
    public class EmptyMessage : IMessageToUI
    {
        public string Type => "EmptyMessage";
    }
}
