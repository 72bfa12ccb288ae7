/*
 * Message carrying a list of key and value tag pairs to the UI; the list is stored as given.
 */
using System.Collections.Generic;

namespace QuaveNex.RhinoInterface.HTML_UI.MessageToUI
{
    public class OsmTagsMessage : IMessageToUI
    {
        public OsmTagsMessage(List<(string key, string value)> tags)
        {
            Tags = tags;
        }

        public string Type => "OsmTagsMessage";
        public List<(string key, string value)> Tags { get; set; }
    }
}
