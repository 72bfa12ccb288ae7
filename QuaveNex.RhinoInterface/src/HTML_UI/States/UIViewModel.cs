using static QuaveNex.RhinoInterface.Constants.Enums;

namespace QuaveNex.RhinoInterface.HTML_UI.States
{
    /// <summary>
    /// The state the HTML UI sets: the active tool and the folder chosen for the Excel export.
    /// </summary>
    public class UIViewModel
    {
        public UIViewModel(ModellingTool appMode)
        {
            AppMode = appMode;
        }

        public ModellingTool AppMode { get; set; }

        public string ExcelDirectory { get; set; }
    }
}
