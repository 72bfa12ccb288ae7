/*
 * Handles a tool choice sent from the HTML UI: the JSON "tool" value becomes the view model's app
 * mode, then the active document's layer locks are switched to suit that mode.
 */
using QuaveNex.RhinoInterface.CoreModelInterface;
using QuaveNex.RhinoInterface.Constants;
using QuaveNex.RhinoInterface.HTML_UI.MessageToUI;
using Newtonsoft.Json;
using Rhino;

namespace QuaveNex.RhinoInterface.HTML_UI.MessagesFromUI
{
    /// <summary>
    /// Chooses the active tool: the app mode, and the layer locks for it.
    /// </summary>
    public class ToolSelectionMessage : IMessageFromUI<ModelStateMessage>
    {
        public TypeOfMessage MessageType { get; init; } = TypeOfMessage.ToolSelection;

        [JsonProperty("tool")]
        public Enums.ModellingTool Tool { get; init; }

        public ModelStateMessage HandleMessage()
        {
            RhinoEventHandler.HTMLViewModel.AppMode = Tool;
            LayerManager.ToggleLayerStateBasedOnAppMode(RhinoDoc.ActiveDoc, Tool);
            // The reply is a newly built ModelStateMessage with nothing set on it here.
            return new();
        }
    }
}
