/*
 * Applies a land use to every selected Brep or surface and redraws the model in the current app
 * mode. An empty selection throws the land-use instruction text instead.
 */
using QuaveNex.RhinoInterface.CoreModelInterface;
using QuaveNex.RhinoInterface.Constants;
using QuaveNex.RhinoInterface.HTML_UI.MessageToUI;
using QuaveNex.RhinoInterface.HTML_UI.States;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using System.Text.Json.Serialization;
using Point = Rhino.Geometry.Point;

namespace QuaveNex.RhinoInterface.HTML_UI.MessagesFromUI
{
    public class ChangeParcelLanduseMessage : IMessageFromUI<ModelStateMessage>
    {
        public string Use { get; init; }

        public string Category { get; init; }

        public TypeOfMessage MessageType { get; init; } = TypeOfMessage.Landuse;

        public ModelStateMessage HandleMessage()
        {
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            List<RhinoObject> selection = doc.Objects.GetSelectedObjects(false, false)
                .Where(obj => obj.ObjectType == ObjectType.Brep || obj.ObjectType == ObjectType.Surface)
                .ToList();

            if (!selection.Any())
            {
                throw new Exception(UIMessages.ChangeLandUseInstruction);
            }

            // Only the object ids and the Use string reach the pipeline. The redraw that follows
            // keeps whatever tool mode the UI is already in.
            ModelBuilderPipelines.ChangeParcelUsePipeline(selection.Select(s => s.Id).ToList(), Use);
            ModelBuilderPipelines.RhinoOutputPipeline(doc, RhinoEventHandler.HTMLViewModel.AppMode, true);
            return new();
        }
    }
}
