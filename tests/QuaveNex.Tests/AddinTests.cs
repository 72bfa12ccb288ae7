using System.Net.NetworkInformation;
using Eto.Forms;
using QuaveNex.RhinoAddin;
using Rhino;
using Rhino.Commands;
using Xunit;

namespace QuaveNex.Tests
{
    /// <summary>The plug-in's commands (QuaveNex.RhinoAddin), run on a document as Rhino's command line runs them.</summary>
    public class AddinTests
    {
        static bool Listening(int port) => IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(e => e.Port == port);

        [Fact]
        public void AIQ_UrbanStartsBothServersAndOpensTheWindowWhoseClosingStopsThem_SampleCommandSucceeds()
        {
            SynchronizationContext.SetSynchronizationContext(null); // else xunit awaits the usage-log loop (async void) for ever
            var doc = HostHooks.NewDocument("Site");
            Form window = null;
            Eto.Style.Add<Form>(null, f => window = f); // the form the command opens

            Assert.Equal(Result.Success, HostHooks.RunCommand(new OpenSitePlannerRhinoCommand(), doc));
            Assert.Equal("Rhino Web Plugin", window.Title);
            Assert.True(Listening(6300) && Listening(6400));
            using (var http = new HttpClient()) // the window's page, served from dist/
                Assert.Contains("ws://localhost:6400/", http.GetStringAsync("http://localhost:6300/").Result);
            var first = window;
            Assert.Equal(Result.Success, HostHooks.RunCommand(new OpenSitePlannerRhinoCommand(), doc)); // while open: no second window
            Assert.Same(first, window);

            window.Close();
            Assert.False(Listening(6300) || Listening(6400));
            Assert.Equal(Result.Success, HostHooks.RunCommand(new SampleCommand(), doc));
        }
    }
}
