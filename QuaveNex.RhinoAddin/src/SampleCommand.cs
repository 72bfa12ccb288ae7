using Rhino;
using Rhino.Commands;

namespace QuaveNex.RhinoAddin
{
    /// <summary>
    /// Does nothing and always returns Success; it only registers a command name with Rhino.
    /// </summary>
    public class SampleCommand : Command
    {
        /// <summary>
        /// Rhino makes one instance of each command, and the constructor keeps it in Instance.
        /// </summary>
        public SampleCommand()
        {
            Instance = this;
        }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName => "SampleCommand";

        public static SampleCommand Instance { get; private set; }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            return Result.Success;
        }
    }
}
