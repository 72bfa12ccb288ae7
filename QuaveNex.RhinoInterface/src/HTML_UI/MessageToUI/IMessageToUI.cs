namespace QuaveNex.RhinoInterface.HTML_UI.MessageToUI;

/// <summary>
/// Every message from the plugin to the UI exposes a Type string.
/// </summary>
public interface IMessageToUI
{
    /// <summary>
    /// Type of the message passed from the plugin to the UI.
    /// </summary>
    public string Type { get; }
}
