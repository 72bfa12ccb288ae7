/*
 * Runs whole user flows through the plug-in on the site that Rebuild lays out in the DocumentTests
 * base. Each test passes message JSON in through Send, lets HostHooks.RunIdle run the host's idle
 * pass so queued document events are handled, and reads what was pushed to the page through a
 * Page. Every check looks at both sides: the core model through Core, and the document layers
 * through On and OnPath. The flows covered are tool choice, deleting a study outline, OSM import,
 * undo and redo, the model-state push, and releasing the event lock after a POST whose handler
 * fails.
 */
using QuaveNex.RhinoInterface.Constants;
using QuaveNex.RhinoInterface.CoreModelInterface;
using QuaveNex.RhinoInterface.HTML_UI;
using QuaveNex.RhinoInterface.HTML_UI.MessageToUI;
using QuaveNex.RhinoInterface.HTML_UI.Websockets;
using Rhino;
using Xunit;
using static QuaveNex.RhinoInterface.Constants.Enums;

namespace QuaveNex.Tests
{
    /// <summary>
    /// Tool choice, OSM import, undo and redo, the model-state push and the event lock after a
    /// failed POST, on the site that DocumentTests builds.
    /// </summary>
    public class JoinTests : DocumentTests
    {
        [Fact]
        public void ChoosingAToolSetsTheModeAndLocksTheOtherLayers()
        {
            // Every test starts from a freshly rebuilt site. Before any edit it holds one road and
            // two undefined parcels.
            Rebuild();

            // Choosing a tool replies with the full model state.
            Assert.IsType<ModelStateMessage>(Send("{\"messageType\":\"ToolSelection\",\"tool\":\"LandUse\"}"));

            Assert.Equal(ModellingTool.LandUse, RhinoEventHandler.HTMLViewModel.AppMode);
            // In LandUse mode a parcel can still be selected, but a road centre line cannot,
            // because its layer is locked.
            Assert.True(HostHooks.Select(On("Parcels::Undefined")[0], true));
            Assert.False(HostHooks.Select(On("Roads::CL::10")[0], true));
        }

        [Fact]
        public void InZonesModeDeletingAStudyOutlineRemovesTheStudyAndItsParcels()
        {
            Rebuild();
            Send("{\"messageType\":\"ToolSelection\",\"tool\":\"Zones\"}");

            // Deleting the study outline only queues the event. The study and its parcels are
            // removed during the idle pass that follows.
            doc.Objects.Delete(On("Study Area::Site")[0], true, true);
            HostHooks.RunIdle();

            Assert.DoesNotContain(Core.Studies, s => s.Name == "Site");
            Assert.Empty(Core.Parcels);
        }

        [Fact]
        public void AnImportedMapIsDrawnOnItsLayersAndASelectedObjectShowsItsTags()
        {
            Rebuild();
            // The file name carries a GUID so that runs do not share a file.
            var path = Path.Combine(Path.GetTempPath(), $"join_{Guid.NewGuid():N}.osm");
            File.WriteAllText(path, """
                <?xml version="1.0" encoding="UTF-8"?>
                <osm version="0.6">
                  <node id="1" lat="52.520" lon="13.400"/><node id="2" lat="52.521" lon="13.401"/><node id="3" lat="52.521" lon="13.400"/>
                  <way id="12"><nd ref="1"/><nd ref="2"/><nd ref="3"/><nd ref="1"/><tag k="building" v="yes"/><tag k="height" v="12"/></way>
                  <node id="5" lat="52.520" lon="15"/><node id="6" lat="52.521" lon="15"/><node id="7" lat="52.522" lon="15"/>
                  <way id="13"><nd ref="5"/><nd ref="6"/><nd ref="7"/><nd ref="5"/><tag k="landuse" v="grass"/></way>
                  <way id="15"><nd ref="2"/><nd ref="3"/><tag k="power" v="line"/></way>
                </osm>
                """);
            // The page is opened before the import so it also receives the tags message pushed
            // later, when the building is selected.
            using var page = new Page();

            Send($"{{\"messageType\":\"ReadOsm\",\"filePath\":\"{path}\"}}");

            // Way 15 is open and tagged power=line, so it is drawn under the open-ways power
            // layer.
            Assert.Single(OnPath("PELSATIX Map Import::Open Ways::Power::line"));
            Assert.Empty(OnPath("PELSATIX Map Import::Closed Ways::Landuse::grass")); // a parcel with no area adds nothing
            var building = Assert.Single(OnPath("PELSATIX Map Import::Closed Ways::Buildings"));
            // The building footprint is extruded to its height tag, so its top sits at z = 12.
            Assert.Equal(12, building.Geometry.GetBoundingBox(true).Max.Z, 6);
            // The reader records which file way 15 came from, under its OSM id.
            Assert.Equal(path, OSMConstants.FilesByOsmId[15]);

            Assert.True(HostHooks.Select(building, true));
            // Selecting the imported building pushes its tags in file order, each as an
            // Item1/Item2 pair.
            Assert.Equal("{\"Item1\":\"building\",\"Item2\":\"yes\"} {\"Item1\":\"height\",\"Item2\":\"12\"}",
                string.Join(" ", page.Next("OsmTagsMessage")["Tags"].Select(t => t.ToString(Newtonsoft.Json.Formatting.None))));
            File.Delete(path);
        }

        [Fact]
        public void UndoReturnsToTheStateBeforeEachEditAndRedoReappliesIt()
        {
            Rebuild();
            // The second road at y = 50 crosses both parcels and splits them into four.
            Draw(Model + "Roads::CL::8", -10, 50, 110, 50); // edit 1: a second road, four parcels
            HostHooks.RunIdle();
            Send("{\"messageType\":\"ToolSelection\",\"tool\":\"LandUse\"}");
            HostHooks.Select(On("Parcels::Undefined")[0], true);
            Send("{\"messageType\":\"Landuse\",\"Use\":\"Retail\"}"); // edit 2

            // The first undo reverses the land-use change only: 2 roads, 4 undefined parcels, 0
            // retail. The study outline is still drawn once.
            Send("{\"messageType\":\"Undo\"}");
            Assert.Equal((2, 4, 0), (Core.Roads.Count, On("Parcels::Undefined").Count, On("Parcels::Retail").Count));
            Assert.Contains(Core.Studies, s => s.Name == "Site");
            Assert.Single(On("Study Area::Site"));

            // The second undo removes the second road and its centre line and returns to two
            // parcels.
            Send("{\"messageType\":\"Undo\"}");
            Assert.Equal((1, 2), (Core.Roads.Count, On("Parcels::Undefined").Count));
            Assert.Empty(On("Roads::CL::8"));

            // Redoing both edits gives back 2 roads, with 3 undefined parcels and 1 retail. The
            // study again holds metrics for all four parcels.
            Send("{\"messageType\":\"Redo\"}");
            Send("{\"messageType\":\"Redo\"}");
            Assert.Equal((2, 3, 1), (Core.Roads.Count, On("Parcels::Undefined").Count, On("Parcels::Retail").Count));
            Assert.Equal(4, Core.Studies.Single(s => s.Name == "Site").Metrics.ParcelMetrics.Count);
        }

        [Fact]
        public void ADocumentEditPushesTheModelStateToThePage()
        {
            Rebuild();
            using var page = new Page();

            Draw(Model + "Roads::CL::8", -10, 50, 110, 50);
            HostHooks.RunIdle();

            // The pushed state lists one road-length entry per road, so the second road makes it
            // two.
            var site = page.Next("ModelStateMessage")["StudyAreaDataForUI"].Single(s => (string)s["StudyName"] == "Site");
            Assert.Equal(2, site["RoadLengthData"].Count());
        }

        [Fact]
        public void APostWhoseHandlerFailsReleasesTheEventLockSoLaterEditsAreProcessed()
        {
            Rebuild();
            // This port differs from the one used in RhinoInterfaceTests so the two servers do not
            // clash.
            HttpServerComms.StartServer(16301);
            using var http = new HttpClient();

            // A Landuse message with nothing selected fails in its handler. Idle passes keep
            // running while the request is open because the handler runs inside the host's loop.
            var post = http.PostAsync("http://localhost:16301/", new StringContent("{\"messageType\":\"Landuse\",\"Use\":\"Retail\"}"));
            while (!post.IsCompleted) HostHooks.RunIdle();

            // If the lock had stayed set, the road drawn next would not be handled and the count
            // would stay at 1.
            Assert.False(RhinoEventHandler.EventLock);
            Draw(Model + "Roads::CL::8", -10, 50, 110, 50);
            HostHooks.RunIdle();
            Assert.Equal(2, Core.Roads.Count);
        }
    }
}
