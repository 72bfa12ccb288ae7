/*
 * Applies a single land-use list edit of the kind given by EditType, built from the sent name,
 * colour and id, then redraws the model in the current app mode.
 */
using System.Drawing;
using System.Text.Json.Serialization;
using static QuaveNex.Core.Constants.Enums;
using QuaveNex.Core.ModelEditActions;
using QuaveNex.Core.Pipeline.CreationData;
using QuaveNex.RhinoInterface.CoreModelInterface;
using QuaveNex.RhinoInterface.Constants;
using QuaveNex.RhinoInterface.HTML_UI.MessageToUI;
using QuaveNex.RhinoInterface.HTML_UI.States;
using Newtonsoft.Json;
using Rhino;

namespace QuaveNex.RhinoInterface.HTML_UI.MessagesFromUI;

public class LanduseListEditMessage : IMessageFromUI<ModelStateMessage>
{
    [JsonPropertyName("messageType")]
    public TypeOfMessage MessageType { get; init; } = TypeOfMessage.LanduseListEdit;
    
    [JsonProperty("useEditType")]
    public EditType EditType { get; init; }

    [JsonProperty("name")]
    public string Name { get; init; }
    
    [JsonProperty("color")]
    public string Color { get; init; }
    
    [JsonProperty("id")]
    public Guid Id { get; init; }

    public ModelStateMessage HandleMessage()
    {
        // ColorTranslator.FromHtml reads an HTML colour string, so "#FF0000" becomes red. The edit
        // is wrapped in a one-item list because LanduseActions.Run takes a list.
        LanduseData converted = new LanduseData(Name, ColorTranslator.FromHtml(Color), Id);
        LanduseActions.Run(new List<LanduseData>() { converted }, EditType);
        ModelBuilderPipelines.RhinoOutputPipeline(RhinoDoc.ActiveDoc, RhinoEventHandler.HTMLViewModel.AppMode, true);
        return new();
    }
}
