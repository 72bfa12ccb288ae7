/*
 * Handles the UI's undo request: the model pipelines are asked to roll back, the result is
 * ignored, and a new model-state message is returned.
 */
using QuaveNex.RhinoInterface.CoreModelInterface;
using QuaveNex.RhinoInterface.HTML_UI.MessageToUI;

namespace QuaveNex.RhinoInterface.HTML_UI.MessagesFromUI
{
    public class UndoMessage : IMessageFromUI<ModelStateMessage>
    {
        public TypeOfMessage MessageType { get; init; } = TypeOfMessage.Undo;

        public ModelStateMessage HandleMessage()
        {
            ModelBuilderPipelines.TryRollBack();
            return new();
        }
    }
}
