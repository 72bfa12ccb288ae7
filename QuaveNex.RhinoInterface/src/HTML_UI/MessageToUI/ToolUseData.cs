/*
 * Pairs a tool name with its use count; unlike the messages here, it does not implement
 * IMessageToUI and has no type name.
 */
namespace QuaveNex.RhinoInterface.HTML_UI.MessageToUI
{
    public class ToolUseData
    {
        public ToolUseData(string toolName, int useCount)
        {
            ToolName = toolName;
            UseCount = useCount;
        }

        public string ToolName { get; set; }
        public int UseCount { get; set; }
    }
}
