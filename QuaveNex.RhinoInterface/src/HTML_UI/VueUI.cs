/*
 * Shows the web UI inside Rhino in a WebView. HtmlForm loads index.html from a resource path as
 * raw HTML. VueUI.OpenWindow opens a topmost, half-transparent window that browses the local HTTP
 * server, and WindowIsOpen allows one such window at a time. The Closed handler clears that flag
 * and unsubscribes the model events.
 */
using Eto.Drawing;
using Eto.Forms;
using System;

using DynamicLayout = Eto.Forms.DynamicLayout;
using QuaveNex.RhinoInterface.CoreModelInterface;

namespace QuaveNex.RhinoInterface.HTML_UI
{
    public class HtmlForm : Form
    {
        public HtmlForm()
        {

            ClientSize = new Size(800, 600);

            var webView = new WebView();
            string htmlContent = System.IO.File.ReadAllText(Helpers.PathHelpers.GetResourcePath("index.html"));

            webView.LoadHtml(htmlContent);

            Content = webView;
        }
    }
    
    public static class VueUI
    {
        public static bool WindowIsOpen { get; set; }
        /// <summary>
        /// Returns null without opening anything when a window is already open.
        /// </summary>
        public static Form OpenWindow()
        {
            if (WindowIsOpen)
                return null;
            
            var webView = new WebView
            {
                Height = 1000,
                Width = 420
            };

            var layout = new DynamicLayout
            {
                DefaultSpacing = new Size(5, 5),
                Padding = new Padding(0)
            };

            // The port here has to match the one given to HttpServerComms.StartServer.
            webView.Url = new Uri("http://localhost:6300/index.html");

            layout.AddSeparateRow(webView);
            // The null row takes the spare height below the view.
            layout.Add(null);

            var form = new Form
            {
                Title = "Rhino Web Plugin",
                Width = 420,
                Height = 800,
                Topmost = true,
                Opacity = 0.5,
                Content = layout 
            };


            
            form.Closed += OnWindowClosed;
            form.Show();
            WindowIsOpen = true;
            return form;
        }

        private static void OnWindowClosed(object sender,EventArgs e)
        {
            VueUI.WindowIsOpen = false;
            RhinoEventHandler.UnsubscribeModelEvents();
        }
    }
}
