/*
 * Message telling the UI which directory was picked, stored from the export path argument under a
 * fixed type name.
 */
using QuaveNex.Core.Models;

namespace QuaveNex.RhinoInterface.HTML_UI.MessageToUI
{
    public class DirectoryPickedMessage : IMessageToUI
    {
        public string Type { get; }
        public string Directory { get; private set; }
        public DirectoryPickedMessage(string modelFileName = "", string exportPath = "")
        {
            Type = "DirectoryPickedMessage";
            // With no argument given, the directory is an empty string, not null.
            Directory = exportPath;
        }

    }
}
