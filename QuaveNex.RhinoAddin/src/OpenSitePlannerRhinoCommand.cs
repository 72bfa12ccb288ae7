using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Display;

using QuaveNex.RhinoInterface;
using QuaveNex.RhinoInterface.CoreModelInterface;
using Eto.Forms;
using QuaveNex.RhinoInterface.HTML_UI;
using Rhino.Input;
using QuaveNex.RhinoInterface.HTML_UI.Websockets;

namespace QuaveNex.RhinoAddin
{
    [System.Runtime.InteropServices.Guid("c3413f1d-71ab-45fa-bf72-60dfcef81a21")]
    public class OpenSitePlannerRhinoCommand : Rhino.Commands.Command
    {
        //Instance
        public static OpenSitePlannerRhinoCommand Instance { get; private set; }

        /// <summary>
        /// Read once when the class is first used and kept for every later run of the command.
        /// </summary>
        private static DisplayModeDescription _shadedMode = DisplayModeDescription.GetDisplayMode(DisplayModeDescription.ShadedId);
        /// <summary>
        /// Fixed local ports, so a second run while another instance or program holds them is left
        /// to the StartServer calls.
        /// </summary>
        private const int _httpServerPort = 6300;
        private const int _webSocketServerPort = 6400;

        public OpenSitePlannerRhinoCommand()
        {
            Instance = this;
        }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName => "AIQ_Urban";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                //Start HTTP server - takes UI files from local app storage and serves them in a local web instance

                HttpServerComms.StartServer(_httpServerPort);

                //Start Websocket server - for data comms between user-side js and ASP.net processing front end
                WebSocketComms.StartServer(_webSocketServerPort);

                //Trigger UI window - is a modeless dialog shown to the user
                //Window instance appears to be regenerated on every call of Window.open(), so save reference to current instance each time we open the window .
                //We need a reference to ahave the opportunity to stop server when the window closes
                Window mainWindow = VueUI.OpenWindow();
                // The window is rebuilt on each open, so the handler is attached to this instance;
                // without it the servers keep running after closing. No window is opened (null)
                // while one is already open.
                mainWindow?.Closed += (object sender, EventArgs args) => HandleClosure(sender, args);

                //Start Usage log emitter
                UsageLogEmitter.RunPeriodicUsageLogEmitter();

                //Non-essential - configure viewport to shaded mode
                SetViewStyle();

                // Success is returned as soon as the window is shown, without waiting for it to
                // close.
                return Result.Success;
            }

            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Failed to open plugin", MessageBoxType.Information);
                HttpServerComms.StopServer();
                WebSocketComms.StopServer();
                return Result.Failure;
            }
        }

        /// <summary>
        /// Uses the active document and view, not the doc passed to RunCommand; it throws when no
        /// view is active, which reaches the catch.
        /// </summary>
        private static void SetViewStyle()
        {
            RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.DisplayMode = _shadedMode;
        }

        private void HandleClosure(object sender, EventArgs e)
        {
            // A failure in one stop call skips the steps after it, so later servers may keep
            // running.
            try
            {
                //Stop HTML HTTPserver
                HttpServerComms.StopServer();

                //Stop Websocket server
                WebSocketComms.StopServer();

                //Unsubscribe rhino model events
                RhinoEventHandler.UnsubscribeModelEvents();

                RhinoApp.WriteLine("AIQ Urban closed");
            }
            catch (Exception)
            {
                MessageBox.Show("AIQ Urban Plugin closure process incomplete. Consider saving and re-opening your document to avoid instability", MessageBoxType.Information);
            }


        }
    }
}
