/*
 * Handles the UI's redo request: the model pipelines are asked to roll forward, the result is
 * ignored, and a new model-state message is returned.
 */
using QuaveNex.RhinoInterface.CoreModelInterface;
using QuaveNex.RhinoInterface.HTML_UI.MessageToUI;

namespace QuaveNex.RhinoInterface.HTML_UI.MessagesFromUI
{
    public class RedoMessage : IMessageFromUI<ModelStateMessage>
    {
        public TypeOfMessage MessageType { get; init; } = TypeOfMessage.Redo;

        public ModelStateMessage HandleMessage()
        {
            ModelBuilderPipelines.TryRollForward();
            return new();
        }
    }
}
