/*
 * Defines the Rhino plugin class, which records its constructed instance in a static property and
 * reports a successful load without doing any setup.
 */
using QuaveNex.RhinoInterface;
using QuaveNex.RhinoInterface.CoreModelInterface;
using Eto.Drawing;
using Rhino.Display;

namespace QuaveNex.RhinoAddin
{
    public class QuaveNexRhinoPlugin : Rhino.PlugIns.PlugIn
    {
        public QuaveNexRhinoPlugin()
        {
            // Instance stays null until this constructor runs.
            Instance = this;
        }

        /// <summary>
        /// Gets  QuaveNexRhinoPlugin instance
        /// </summary>
        public static QuaveNexRhinoPlugin Instance { get; private set; }

        protected override Rhino.PlugIns.LoadReturnCode OnLoad(ref string errorMessage)
        {
            return Rhino.PlugIns.LoadReturnCode.Success;
        }
    }
}
