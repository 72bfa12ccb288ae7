/*
 * Tests each plug-in job on the site that Rebuild lays out in the DocumentTests base: rebuilding
 * the model from layers, roads and dividers making and joining parcels, land-use and building
 * messages, auto-generation, metrics pushed to the page, Excel export, file picking, message
 * parsing and usage stats. The helpers pick a parcel by which side of x = 50 it lies on, measure
 * height from a bounding box, replace the selection, and switch tool without a message. Most tests
 * change the document, call RunIdle so queued events are handled, and then compare Core with the
 * layers read through On. Invalid input is expected to throw and to leave both sides unchanged.
 */
using System.Drawing;
using QuaveNex.RhinoInterface.CoreModelInterface;
using QuaveNex.RhinoInterface.HTML_UI;
using QuaveNex.RhinoInterface.HTML_UI.HtmlCommsClasses;
using QuaveNex.RhinoInterface.HTML_UI.MessagesFromUI;
using QuaveNex.RhinoInterface.HTML_UI.MessageToUI;
using QuaveNex.RhinoInterface.HTML_UI.Websockets;
using QuaveNex.RhinoInterface.InputValidation.Results;
using QuaveNex.RhinoInterface.InputValidation.Validators;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using static QuaveNex.RhinoInterface.Constants.Enums;

namespace QuaveNex.Tests
{
    /// <summary>
    /// The plug-in's jobs on a stand-in document, on the site that DocumentTests builds.
    /// </summary>
    public class RhinoInterfaceTests : DocumentTests
    {
        /// <summary>
        /// Picks the one core parcel whose brep centroid lies on the same side of x = 50 as x, then
        /// returns its document object. ParcelAt(10) is therefore the left parcel and ParcelAt(90)
        /// the right one. It fails if that side holds no parcel or more than one.
        /// </summary>
        RhinoObject ParcelAt(double x) => doc.Objects.FindId(Core.Parcels.Single(p => AreaMassProperties.Compute((Brep)doc.Objects.FindId(p.ClientModelId).Geometry).Centroid.X < 50 == x < 50).ClientModelId);

        /// <summary>
        /// The vertical extent of the object's tight bounding box, which for a building mass is its
        /// built height.
        /// </summary>
        static double Height(RhinoObject o) => o.Geometry.GetBoundingBox(true).Max.Z - o.Geometry.GetBoundingBox(true).Min.Z;

        void Select(params RhinoObject[] objects)
        {
            // Clearing the selection first means only the objects passed in end up selected.
            HostHooks.DeselectAll(doc);
            foreach (var o in objects) Assert.True(HostHooks.Select(o, true));
        }

        // What choosing a tool will do: the mode, and the layer locks for it.
        void UseTool(ModellingTool tool)
        {
            RhinoEventHandler.HTMLViewModel.AppMode = tool;
            // Switching the tool this way sends no ToolSelection message, so no model-state reply
            // is built.
            LayerManager.ToggleLayerStateBasedOnAppMode(doc, tool);
        }

        void EarlierParcel(string use, double x)
        {
            // The four points close back on the start, making a 20 by 20 right triangle of area
            // 200 with its lowest corner at (x, 10).
            var outline = new PolylineCurve(new[] { new Point3d(x, 10, 0), new Point3d(x + 20, 10, 0), new Point3d(x + 20, 30, 0), new Point3d(x, 10, 0) });
            // The triangle is turned into a planar brep on the parcel layer for the given use, as
            // a parcel saved by an earlier session would sit.
            doc.Objects.AddBrep(Brep.CreatePlanarBreps(outline, 0.01)[0], new ObjectAttributes { LayerIndex = doc.Layers.AddPath(Model + "Parcels::" + use, Color.Pink) });
        }

        [Fact]
        public void ModelStateRebuildsTheModelFromTheDocumentLayers()
        {
            // parcels of an earlier session: Retail on the left of the road, Office on the right
            EarlierParcel("Retail", 10);
            // x = 70 puts this triangle on the right of the road, so it lies over the right
            // parcel.
            EarlierParcel("Office", 70);

            // Rebuild reads the document layers and returns the model-state reply that the later
            // asserts use.
            var reply = Rebuild();

            Assert.Single(Core.Roads);
            Assert.Equal(10, Core.Roads[0].Width);
            Assert.Single(On("Roads::Outline"));
            Assert.Single(On("Roads::CL::10"));
            // Each earlier parcel gives its use to the new parcel under it and is not kept as a
            // separate object.
            Assert.Equal(ParcelAt(10).Id, Assert.Single(On("Parcels::Retail")).Id);
            Assert.Equal(ParcelAt(90).Id, Assert.Single(On("Parcels::Office")).Id);
            Assert.Equal("Retail", Core.Parcels.Single(p => p.ClientModelId == ParcelAt(10).Id).LandUse.Name);
            var site = reply.StudyAreaDataForUI.Single(s => s.StudyName == "Site");
            // The site's total area is 9000 and the single road reports a length of 120.
            Assert.Equal(9000, site.TotalArea, 0);
            Assert.Equal(120, site.RoadLengthData.Single().Data, 0);
        }

        [Fact]
        public void ModelStateReadsModelLayersWithoutChildrenAndSkipsAFloorOutlineWithoutMass()
        {
            foreach (var layer in new[] { "Parcels", "Study Area", "Roads", "Buildings::Mass" })
                doc.Layers.AddPath(Model + layer, Color.Black);
            // The object keeps the root layer in the document, so the test can check it is still
            // there after the model state is read.
            Draw("AIQ Urban Model", 0, 0, 10, 0); // the root keeps an object, so it stays with no children
            // A floor plate outline with no mass on the mass layer does not produce a building.
            Square(Model + "Buildings::Floor Plate Outline", 10, 10, 20);

            Send("{\"messageType\":\"ModelState\"}");

            Assert.Empty(Core.Buildings);
            Assert.Single(OnPath("AIQ Urban Model"));
        }

        [Fact]
        public void OpeningAFileRebuildsTheModelFromItsLayers()
        {
            Rebuild();

            // A road drawn while the file opens is picked up by the rebuild, giving 2 roads and 4
            // parcels.
            HostHooks.OpenDocument(() => Draw(Model + "Roads::CL::8", -10, 50, 110, 50));

            Assert.Equal(2, Core.Roads.Count);
            Assert.Equal(4, On("Parcels::Undefined").Count);
        }

        [Fact]
        public void ARoadDrawnOnACentreLineLayerMakesRightOfWaysAndParcels()
        {
            Rebuild();
            Send("{\"messageType\":\"ToolSelection\",\"tool\":\"Building\"}");
            // Sending ModelState after choosing Building is expected to put the mode back in
            // Transit, so the new road is handled once.
            Send("{\"messageType\":\"ModelState\"}"); // the page reloaded: back in Transit, the road is handled once

            Draw(Model + "Roads::CL::8", -10, 50, 110, 50);
            HostHooks.RunIdle();

            Assert.Equal(2, Core.Roads.Count);
            Assert.Single(On("Roads::CL::8"));
            Assert.NotEmpty(On("Roads::Outline"));
            // The road at y = 50 cuts both parcels in two.
            Assert.Equal(4, On("Parcels::Undefined").Count);
        }
    
        [Fact]
        public void DeletingARoadJoinsItsParcelsAndTheBuildingStandsOnTheJoinedParcel()
        {
            Rebuild();
            Select(Square("Default", 10, 10, 20));
            // This gives a building on a 20 by 20 footprint at (10, 10), inside the left parcel.
            Send("{\"messageType\":\"Building\",\"manual_generationType\":\"Footprint\",\"floorCount\":2,\"floorHeight\":3}");
            UseTool(ModellingTool.Transit);

            // Deleting the only centre line removes the road. The two parcels join into one, and
            // the building's host becomes that joined parcel.
            Assert.True(doc.Objects.Delete(On("Roads::CL::10")[0], false, false));
            HostHooks.RunIdle();

            Assert.Empty(Core.Roads);
            Assert.Equal(Assert.Single(Core.Parcels).CoreModelId, Assert.Single(Core.Buildings).HostParcelCoreModelId);
        }

        [Fact]
        public void LanduseMessageMovesTheSelectedParcelToThatUse()
        {
            Rebuild();
            UseTool(ModellingTool.LandUse);
            Select(ParcelAt(10));

            // Only the left parcel changes use. The right parcel stays on the undefined layer.
            Send("{\"messageType\":\"Landuse\",\"Use\":\"Retail\",\"Category\":\"Commercial\"}");

            Assert.Equal("Retail", Core.Parcels.Single(p => p.ClientModelId == ParcelAt(10).Id).LandUse.Name);
            Assert.Single(On("Parcels::Retail"));
            Assert.Single(On("Parcels::Undefined"));
        }

        [Fact]
        public void ALanduseAddedByAPostToTheHttpServerComesBackInTheJsonReply()
        {
            Rebuild();
            // The server gets its own port, separate from the one in JoinTests.
            HttpServerComms.StartServer(16300);
            var id = Guid.NewGuid();
            using var http = new HttpClient();

            var post = http.PostAsync("http://localhost:16300/", new StringContent(
                $"{{\"messageType\":\"LanduseListEdit\",\"useEditType\":\"Add\",\"name\":\"Greenway\",\"color\":\"#00AA00\",\"id\":\"{id}\"}}"));
            while (!post.Wait(10)) HostHooks.RunIdle(); // the host's loop runs the UI-thread work
            var reply = JObject.Parse(post.Result.Content.ReadAsStringAsync().Result);

            Assert.Equal("ModelStateMessage", (string)reply["Type"]);
            Assert.Contains(reply["Landuses"], u => (string)u["Name"] == "Greenway" && (Guid)u["Id"] == id);
            // The colour #00AA00 is parsed so its green channel is 0xAA.
            Assert.Contains(Core.Landuses, u => u.Name == "Greenway" && u.Color.G == 0xAA);
            Assert.False(RhinoEventHandler.EventLock);
        }

        [Fact]
        public void BuildingMessagesMakeBuildingsFromASelectedFootprintAndMass()
        {
            Rebuild();
            var footprint = Square("Default", 10, 10, 20);
            Select(footprint);

            Send("{\"messageType\":\"Building\",\"manual_generationType\":\"Footprint\",\"floorCount\":3,\"floorHeight\":3.5}");

            // The selected footprint curve is consumed and removed from the document.
            Assert.Null(doc.Objects.FindId(footprint.Id));
            // Worked: 3 floors of 3.5 make a mass 10.5 tall.
            Assert.Equal(10.5, Height(Assert.Single(On("Buildings::Mass"))), 6);

            var outline = new PolylineCurve(new[] { new Point3d(70, 10, 0), new Point3d(90, 10, 0), new Point3d(90, 30, 0), new Point3d(70, 30, 0), new Point3d(70, 10, 0) });
            var mass = doc.Objects.FindId(doc.Objects.Add(Extrusion.Create(outline, Plane.WorldXY, 5, true), new ObjectAttributes()));
            var higher = new PolylineCurve(new[] { new Point3d(70, 50, 0), new Point3d(90, 50, 0), new Point3d(90, 70, 0), new Point3d(70, 70, 0), new Point3d(70, 50, 0) });
            // A second 5-tall mass, built as a mesh from an extrusion, at y 50 to 70.
            var meshMass = doc.Objects.FindId(doc.Objects.AddMesh(Mesh.CreateFromExtrusion(Extrusion.Create(higher, Plane.WorldXY, 5, true), new MeshingParameters()), new ObjectAttributes()));
            // The geometry is captured before the message so it can be checked afterwards.
            var meshGeometry = meshMass.Geometry;
            Select(mass, meshMass);

            Send("{\"messageType\":\"Building\",\"manual_generationType\":\"Mass\",\"floorCount\":4,\"floorHeight\":3}");

            // The extrusion mass is replaced, so its original object is gone.
            Assert.Null(doc.Objects.FindId(mass.Id));
            // Both selected masses become 4 × 3 = 12 tall, and the earlier footprint building
            // stays 10.5.
            Assert.Equal(new[] { 10.5, 12, 12 }, On("Buildings::Mass").Select(o => Math.Round(Height(o), 6)).Order());
            Assert.Equal(5, meshGeometry.GetBoundingBox(true).Max.Z); // the mesh object's own geometry is left as it was
            Assert.Equal(3, Core.Buildings.Count);
            // One floor plate outline is drawn for each floor plate of every building.
            Assert.Equal(Core.Buildings.Sum(b => b.FloorPlates.Count), On("Buildings::Floor Plate Outline").Count);
        }

        [Theory]
        [InlineData("Row")]
        [InlineData("Peripheral")]
        public void AutoBuildingMessageGeneratesBuildingsOnTheSelectedParcel(string generator)
        {
            Rebuild();
            UseTool(ModellingTool.AutoBuilding);
            // The host parcel is captured before generation so its id can be compared with every
            // generated building.
            var parcel = Core.Parcels.Single(p => p.ClientModelId == ParcelAt(10).Id);
            Select(ParcelAt(10));

            Send("{\"messageType\":\"AutoBuilding\",\"autoGenerationType\":\"" + generator + "\",\"setback\":3,\"floorHeight\":3," +
                "\"maxHeight\":30,\"maxLength\":40,\"floorDepth\":10,\"gfa\":3000,\"far\":1,\"modeIsGFA\":true}");

            Assert.NotEmpty(Core.Buildings);
            Assert.All(Core.Buildings, b => Assert.Equal(parcel.CoreModelId, b.HostParcelCoreModelId));
            // Each generated building gets exactly one mass object.
            Assert.Equal(Core.Buildings.Count, On("Buildings::Mass").Count);
        }

        [Fact]
        public void AutoBuildingRefusesASelectionThatHoldsMoreThanParcels()
        {
            Rebuild();
            UseTool(ModellingTool.AutoBuilding);
            var outline = new PolylineCurve(new[] { new Point3d(70, 10, 0), new Point3d(90, 10, 0), new Point3d(90, 30, 0), new Point3d(70, 30, 0), new Point3d(70, 10, 0) });
            // The selection holds one parcel and one extrusion, so one selected object is not a
            // parcel.
            Select(ParcelAt(10), doc.Objects.FindId(doc.Objects.Add(Extrusion.Create(outline, Plane.WorldXY, 5, true), new ObjectAttributes())));

            var error = Assert.Throws<Exception>(() => Send("{\"messageType\":\"AutoBuilding\",\"autoGenerationType\":\"Row\",\"setback\":3,\"floorHeight\":3," +
                "\"maxHeight\":30,\"maxLength\":40,\"floorDepth\":10,\"gfa\":3000,\"far\":1,\"modeIsGFA\":true}"));

            // The whole request is refused with a count of the skipped objects, and no building is
            // made even on the valid parcel.
            Assert.Contains("Skipped 1 selected objects that are not parcels", error.Message);
            Assert.Empty(Core.Buildings);
        }

        [Fact]
        public void DividerValidationCountsObjectsOffTheDividerLayerAsRemovedAndKeepsTheCallersList()
        {
            var objects = new List<RhinoObject> { Draw("Default", 0, 0, 10, 0) }; // no divider layer yet

            // With the validator's flag set to true, a line off the divider layer counts as
            // removed, so all of the input is invalid.
            Assert.Equal(ValidationResult.All_Invalid, new DividerInputValidator(true).ValidateInput(objects).Result);
            // Validation leaves the caller's list untouched.
            Assert.Single(objects);
        }

        [Fact]
        public void DividerMessageSplitsParcelsWithTheSelectedLine()
        {
            Rebuild();
            // The line runs from x = −5 to 47 at y = 30, so it cuts only the left parcel, which
            // stops at the road.
            var line = Draw("Default", -5, 30, 47, 30); // across the left parcel
            // The line's own add event is handled before the message, so the message sees a
            // settled document.
            HostHooks.RunIdle(); // the drawing's own event pass, before the message
            Select(line);

            Send("{\"messageType\":\"Divider\"}");

            // Using the line as a divider moves it onto the ParcelDivider layer.
            Assert.Equal(Model + "ParcelDivider", doc.Layers[line.Attributes.LayerIndex].FullPath);
            Assert.Single(Core.Dividers);
            // The left parcel splits in two and the right stays whole, giving 3 parcels.
            Assert.Equal(3, Core.Parcels.Count);
            Assert.Equal(3, On("Parcels::Undefined").Count); // the split parcels are drawn
        }

        [Theory]
        [InlineData(ModellingTool.LandUse)]
        [InlineData(ModellingTool.Dividers)]
        public void DeletingADividerJoinsTheParcelsItSplit(ModellingTool tool)
        {
            Rebuild();
            var line = Draw("Default", -5, 30, 47, 30);
            HostHooks.RunIdle();
            Select(line);
            Send("{\"messageType\":\"Divider\"}");
            // The tool is chosen after the divider exists. The theory checks that deletion is
            // handled in both modes.
            UseTool(tool);

            Assert.True(doc.Objects.Delete(Assert.Single(On("ParcelDivider")), false, false));
            HostHooks.RunIdle();

            Assert.Empty(Core.Dividers);
            // With the divider gone, the two halves join back into one left parcel.
            Assert.Equal(2, On("Parcels::Undefined").Count);
        }

        [Fact]
        public void SelectingAParcelInDividersModeShowsTheParcelNotAnEmptyDivider()
        {
            Rebuild();
            using var page = new Page();
            UseTool(ModellingTool.Dividers);

            Select(ParcelAt(10));
            HostHooks.RunIdle();

            JObject shown;
            // Messages of type Empty that are pushed first are skipped. The first one with content
            // must describe the parcel.
            do shown = page.Next("SelectedObjectMetricsMessage"); while ((string)shown["SelectedObjectType"] == "Empty");
            Assert.Equal("Parcel", (string)shown["SelectedObjectType"]);
        }

        [Fact]
        public void SelectingARoadAParcelAndABuildingBroadcastsTheirMetrics()
        {
            Rebuild();
            Select(Square("Default", 10, 10, 20));
            Send("{\"messageType\":\"Building\",\"manual_generationType\":\"Footprint\",\"floorCount\":2,\"floorHeight\":3}");
            // The page is opened after the building exists, so only the selection messages below
            // are read.
            using var page = new Page();

            UseTool(ModellingTool.Transit);
            Select(On("Roads::CL::10")[0]);
            HostHooks.RunIdle();
            // The road metrics list width then length, each as an Item1/Item2 pair of strings.
            Assert.Equal("[{\"Item1\":\"Width\",\"Item2\":\"10\"},{\"Item1\":\"Length\",\"Item2\":\"120\"}]",
                page.Next("SelectedObjectMetricsMessage", "Transit")["Metrics"].ToString(Formatting.None));

            UseTool(ModellingTool.AutoBuilding);
            Select(ParcelAt(10));
            HostHooks.RunIdle();
            var parcel = page.Next("SelectedObjectMetricsMessage", "Parcel")["Metrics"].ToDictionary(m => (string)m["Item1"], m => (string)m["Item2"]);

            Select(On("Buildings::Mass")[0]);
            HostHooks.RunIdle();
            var building = page.Next("SelectedObjectMetricsMessage", "Building")["Metrics"].ToDictionary(m => (string)m["Item1"], m => (string)m["Item2"]);
            // The building footprint is 20 × 20 = 400, and it has no land use yet.
            Assert.Equal(("Undefined", "400"), (building["Use"], building["Footprint Area"]));
            // The left parcel's site area is 4500, and its built area equals the building's,
            // because the building stands on it.
            Assert.Equal(("4500", building["Built Area"]), (parcel["Site Area"], parcel["Built Area"])); // the building stands on the parcel
        }

        [Fact]
        public void TheChosenExcelFolderReceivesTheExport()
        {
            Rebuild();
            var folder = Directory.CreateTempSubdirectory().FullName;
            // Every dialog answers with the temporary folder, so the path selection picks it.
            HostHooks.DialogAnswer = title => folder;

            Send("{\"messageType\":\"ExportExcelPathSelection\"}");
            Send("{\"messageType\":\"ExportExcel\"}");

            Assert.Equal(folder, RhinoEventHandler.HTMLViewModel.ExcelDirectory);
            // The export file name starts with the study name, Site.
            Assert.True(new FileInfo(Path.Combine(folder, "Site_Excel Export.xlsx")).Length > 0);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AFilePickedOverTheWebSocketIsSentBack()
        {
            var dialogThread = 0;
            // The answer depends on the dialog title built from the file type. The thread that ran
            // the dialog is recorded.
            HostHooks.DialogAnswer = title => { dialogThread = Environment.CurrentManagedThreadId; return title == "Select a OSM|*.osm File" ? "/maps/town.osm" : null; };
            using var page = new Page();
            // This thread runs the host's loop, so work marshalled to the UI thread runs here.
            HostHooks.RunIdle(); // this thread runs the host's loop

            page.Send("{\"messageType\":\"PickFile\",\"fileType\":\"OSM|*.osm\"}");

            var reply = page.Next("FilePickedMessage");
            Assert.Equal(("/maps/town.osm", true), ((string)reply["FilePath"], (bool)reply["Success"]));
            // The dialog ran on this thread, the one running the host loop, not on the socket's
            // thread.
            Assert.Equal(Environment.CurrentManagedThreadId, dialogThread); // the dialog ran on the UI thread
        }

        [Theory]
        [InlineData("{\"messageType\":\"Building\"}")]
        [InlineData("{\"MessageType\":\"building\"}")]
        [InlineData("{\"messageType\":2}")]
        public void MessageTypeIsReadByNameOrNumberInAnyCase(string json)
        {
            // Both the property name and the type name are matched without regard to case. The
            // number 2 maps to Building.
            var message = MessageConverter.ConvertJsonToMessage(json);

            Assert.IsType<BuildingMessage>(message);
            Assert.Equal(TypeOfMessage.Building, message.MessageType);
        }

        [Theory]
        [InlineData("{\"messageType\":\"Transit\"}", "messageType Transit")]
        [InlineData("{\"type\":\"Building\"}", "{\"type\":\"Building\"}")]
        [InlineData("not json", "not json")]
        public void ATypeWithNoClassOrABodyThatIsNoMessageIsRejectedByName(string json, string named)
        {
            // An unknown type is named as "messageType Transit". A body with no messageType, or
            // one that is not JSON, is quoted whole in the error.
            Assert.Contains(named, Assert.ThrowsAny<Exception>(() => MessageConverter.ConvertJsonToMessage(json)).Message);
        }

        [Theory]
        [InlineData("{\"messageType\":\"Building\",\"manual_generationType\":\"Footprint\",\"floorCount\":3,\"floorHeight\":3}", "not closed")]
        [InlineData("{\"messageType\":\"Building\",\"floorCount\":3,\"floorHeight\":3}", "Invalid building generation mode")]
        [InlineData("{\"messageType\":\"Landuse\",\"Use\":\"Retail\"}", "Select a landuse parcel")]
        [InlineData("{\"messageType\":\"ExportExcel\"}", "Please select a valid folder")]
        public void AnInvalidSelectionOrAnEmptyFieldIsReportedAndChangesNothing(string json, string error)
        {
            Rebuild();
            // An open curve is selected, so a footprint built from it is not closed.
            Select(Draw("Default", 10, 10, 30, 10, 30, 30)); // an open curve
            // Object ids and parcels are captured before the message so the test can show that the
            // failed message changed neither.
            var objects = doc.Objects.Select(o => o.Id).ToList();
            var parcels = Core.Parcels.ToList();

            // Each case fails for its own reason: the open curve, a missing generation mode, no
            // parcel selected, or no export folder chosen.
            Assert.Contains(error, Assert.ThrowsAny<Exception>(() => Send(json)).Message);

            Assert.Equal(objects, doc.Objects.Select(o => o.Id));
            Assert.Equal(parcels, Core.Parcels);
            Assert.Empty(Core.Buildings);
        }

        [Fact]
        public void UsageStatsCombineAddsALoggedFilesCountsByToolName()
        {
            var current = new UsageStatsMessage();
            // Two uses of Building are counted in the current session.
            current.Increment("Building");
            current.Increment("Building");

            current.Combine(JsonConvert.DeserializeObject<UsageStatsMessage>(
                "{\"ToolUseStats\":[{\"ToolName\":\"Building\",\"UseCount\":3},{\"ToolName\":\"Divider\",\"UseCount\":1}]}"));

            // Counts are added by tool name (2 + 3 = 5 for Building). Divider, which is new, is
            // appended after the existing entry.
            Assert.Equal(new[] { ("Building", 5), ("Divider", 1) }, current.ToolUseStats.Select(t => (t.ToolName, t.UseCount)));
        }
    }
}
