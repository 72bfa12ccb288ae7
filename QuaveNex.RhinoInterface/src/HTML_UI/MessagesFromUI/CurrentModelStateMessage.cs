/*
 * Handles the UI's request for the current model state by switching the view model to Transit mode
 * and reloading the active document through the reload pipeline, then returning a
 * default-constructed model state message.
 */
using QuaveNex.RhinoInterface.CoreModelInterface;
using QuaveNex.RhinoInterface.Constants;
using QuaveNex.RhinoInterface.HTML_UI.MessageToUI;
using Rhino;
using Rhino.DocObjects;
using QuaveNex.RhinoInterface.Helpers;
using QuaveNex.RhinoInterface.HTML_UI.States;
using QuaveNex.RhinoInterface.Models;
using System.Text.Json.Serialization;

namespace QuaveNex.RhinoInterface.HTML_UI.MessagesFromUI
{
    public class CurrentModelStateMessage : IMessageFromUI<ModelStateMessage>
    {
        public TypeOfMessage MessageType { get; init; } = TypeOfMessage.ModelState;
        public ModelStateMessage HandleMessage()
        {
            // Reloading always puts the app in Transit mode, whatever tool was active before.
            RhinoEventHandler.HTMLViewModel.AppMode = Enums.ModellingTool.Transit;
            // Transit is passed here as well as set on the view model, so the reload and the
            // stored app mode agree.
            ModelBuilderPipelines.ReloadAppPipeline(RhinoDoc.ActiveDoc, Enums.ModellingTool.Transit);
            // No fields are set on the returned message; it comes from its default constructor.
            return new();
        }
    }
}
