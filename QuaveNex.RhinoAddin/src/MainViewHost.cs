/*
 * Hosts the WPF Main view in a Rhino panel, with one static view and view model shared by every
 * host instance.
 */
using QuaveNex.UI;
using QuaveNex.UI.Actions;
using RhinoWindows.Controls;
using System;
using System.Runtime.InteropServices;

namespace QuaveNex.RhinoAddin
{
    [Guid("0874C691-A083-4C05-9E31-96C2C63F7C7E")]
    public class MainViewHost : WpfElementHost
    {
        /// <summary>
        /// Read from the Guid attribute above, so editing that attribute changes the panel id.
        /// </summary>
        public static Guid PanelId => typeof(MainViewHost).GUID;

        public static MainViewModel viewModel = new MainViewModel();

        public static Main view = new Main();

        public MainViewHost() : base(view, viewModel)
        {
            RhinoEventHandler.ViewModel = viewModel;
        }
    }
}
