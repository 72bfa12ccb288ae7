/*
 * Writes the project-wide metrics and all studies to an Excel file in the folder chosen through
 * ExportExcelPathSelection. It then shows the saved path in a message box on the UI thread.
 */
using QuaveNex.Core.Models;
using QuaveNex.RhinoInterface.CoreModelInterface;
using QuaveNex.RhinoInterface.Constants;
using QuaveNex.RhinoInterface.HTML_UI.MessageToUI;
using Rhino;
using Rhino.Commands;
using System.Text.Json.Serialization;
using System;
using QuaveNex.RhinoInterface.HTML_UI.States;

namespace QuaveNex.RhinoInterface.HTML_UI.MessagesFromUI
{
    public class ExportExcel : IMessageFromUI<EmptyMessage>
    {
        public TypeOfMessage MessageType { get; init; } = TypeOfMessage.ExportExcel;

        public EmptyMessage HandleMessage()
        {
            
            RhinoEventHandler.HTMLViewModel.AppMode = Enums.ModellingTool.Export;
            var dir = RhinoEventHandler.HTMLViewModel.ExcelDirectory;

            // Directory.Exists returns false for a null path as well as a missing folder, and
            // either case throws before any file is written.
            if (!Directory.Exists(dir))
            {
                throw new Exception($"Directory {dir} does not exist. Please select a valid folder.");
            }

            string projectName = RhinoDoc.ActiveDoc.Name;
            // A document named Site is saved as Site_Excel Export.xlsx in that folder.
            string path = Path.Combine(dir, projectName + "_Excel Export.xlsx");
            ProjectReport report = new(path, CoreModelSingelton.Instance.ProjectWideStudy().Metrics, CoreModelSingelton.Instance.Studies);
            
            report.WriteExcelFile();
            RhinoApp.InvokeOnUiThread(new Action(() => {
                Eto.Forms.MessageBox.Show("Exported to: " + path);
            }));

            return new();
        }
    }
}
