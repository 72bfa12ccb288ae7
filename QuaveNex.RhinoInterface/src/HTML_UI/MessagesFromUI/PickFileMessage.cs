/*
 * Shows an open-file dialog filtered by the requested file type and returns the picked name, a
 * success flag and a short status text.
 */
using QuaveNex.RhinoInterface.HTML_UI.MessageToUI;
using Newtonsoft.Json;
using Rhino.UI;
using System.Text.Json.Serialization;
using QuaveNex.RhinoInterface.HTML_UI.States;

namespace QuaveNex.RhinoInterface.HTML_UI.MessagesFromUI
{
    public class PickFileMessage : IMessageFromUI<FilePickedMessage>
    {
        public TypeOfMessage MessageType { get; init; } = TypeOfMessage.PickFile;
        
        [JsonProperty("fileType")]
        public string FileType { get; init; }

        public FilePickedMessage HandleMessage()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = FileType;
            dlg.Title = $"Select a {FileType} File";

            var success = dlg.ShowOpenDialog();
            // When the dialog does not succeed, the name is "none" and the details say the pick
            // failed, so the UI gets a reply either way.
            var name = success == true ? dlg.FileName : "none";
            var details = success == true ? "Picked a file" : "Failed to pick a file";

            return new(name, success, details);
        }
    }
}
