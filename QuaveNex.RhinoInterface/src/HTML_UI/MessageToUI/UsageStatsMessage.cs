/*
 * Tallies how many times each tool name has been used, as name and count pairs that Increment
 * bumps one at a time and Combine merges in from another message. UserId and LastUsed are
 * recomputed on every read rather than stored, so LastUsed always reports the current UTC time.
 */
using QuaveNex.Licensing;
using Rhino;

namespace QuaveNex.RhinoInterface.HTML_UI.MessageToUI
{
    public class UsageStatsMessage : IMessageToUI
    {
        public string Type => "UsageStatsMessage";
        public List<ToolUseData> ToolUseStats { get; set; } = new(); 
        public string UserId => MachineCodeHelpers.GetHashedMacAddress();

        public string LastUsed {
            get
            {
                return DateTime.UtcNow.ToString();
            }
        }

        public void Increment(string messageType)
        {
            // Linear search by exact tool name. The first use of a name adds an entry starting at
            // 1, so calling Increment("X") twice leaves one X entry with count 2.
            ToolUseData data = ToolUseStats.Find(x => x.ToolName == messageType);
            if (data == null)
            {
                data = new(messageType, 1);
                ToolUseStats.Add(data);
            }
            else
            {
                data.UseCount += 1;
            }
        }

        /// <summary>
        /// Adds another message's counts (e.g. a logged file's) to these, by the same tool names.
        /// </summary>
        public void Combine(UsageStatsMessage other)
        {
            foreach (ToolUseData use in other.ToolUseStats)
            {
                ToolUseData data = ToolUseStats.Find(x => x.ToolName == use.ToolName);
                if (data == null)
                    ToolUseStats.Add(new(use.ToolName, use.UseCount));
                else
                    data.UseCount += use.UseCount;
            }
        }
    }
}
