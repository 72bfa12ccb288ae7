using QuaveNex.RhinoInterface.CoreModelInterface;
using QuaveNex.RhinoInterface.Constants;
using QuaveNex.RhinoInterface.HTML_UI.MessageToUI;
using Rhino;
using Rhino.UI;
using System.Text.Json.Serialization;
using QuaveNex.RhinoInterface.HTML_UI.States;

namespace QuaveNex.RhinoInterface.HTML_UI.MessagesFromUI
{
    public class ExportExcelPathSelection : IMessageFromUI<EmptyMessage>
    {
        public TypeOfMessage MessageType { get; init; } = TypeOfMessage.ExportExcelPathSelection;

        public EmptyMessage HandleMessage()
        {
            string path = "";

            //selecting a file pops up a windows specific dialog, so we need to invoke it on the UI thread
            RhinoApp.InvokeOnUiThread(new Action(() =>
            {
                //Add this here so it's not triggered on start up
                RhinoEventHandler.HTMLViewModel.AppMode = Enums.ModellingTool.Export;

                var dlg = new Eto.Forms.SelectFolderDialog
                {
                    Title = "Export File"
                };

                var result = dlg.ShowDialog(RhinoEtoApp.MainWindow);

                // The stored folder changes only on Ok or Yes; cancelling keeps the earlier
                // folder.
                if (result == Eto.Forms.DialogResult.Ok || result == Eto.Forms.DialogResult.Yes)
                {
                    RhinoEventHandler.HTMLViewModel.ExcelDirectory = dlg.Directory;
                }
                else
                {
                    // The value is never returned, so the caller cannot tell whether a folder was
                    // chosen.
                    path = "Invalid";
                }
            }));
            return new();
        }
    }
}
