/*
 * Message that carries one piece of free text to the UI under a fixed type name.
 */
namespace QuaveNex.RhinoInterface.HTML_UI.MessageToUI
{
    public class TextMessage : IMessageToUI
    {
        public TextMessage(string text)
        {
            Text = text;
        }

        public string Type => "TextMessage";
        public string Text { get; set; }
    }
}
