/*
 * Message telling the UI the result of a file pick: the chosen path, whether it succeeded and an
 * error text, under a fixed type name.
 */
using QuaveNex.Core.Models;
using System;

namespace QuaveNex.RhinoInterface.HTML_UI.MessageToUI
{
    public class FilePickedMessage : IMessageToUI
    {
        public FilePickedMessage(string filePath, bool success, string errorMessage)
        {
            Type = "FilePickedMessage";
            FilePath = filePath;
            Success = success;
            ErrorMessage = errorMessage;
        }

        public string Type { get; }
        public string FilePath { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
    }
}
