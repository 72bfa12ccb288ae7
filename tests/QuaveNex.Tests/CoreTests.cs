/*
 * Tests the core model's edit steps, its building factories, its metrics, the Excel report and
 * undo/redo, all against the shared CoreModelSingelton instance. Each test starts from a cleared
 * model. The helpers replay the edit steps in a fixed order: remove the old items, add the new
 * ones, rebuild the parcels and rights of way, then refresh building uses and metrics. Assertions
 * read the results back through M, or from the written workbook. Because the model is static and
 * shared, a test sees only what it builds itself after the constructor has cleared it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using BH.Engine.Geometry;
using BH.oM.Geometry;
using ClosedXML.Excel;
using QuaveNex.BHoM.Geometry.Extensions;
using QuaveNex.Core.Factories;
using QuaveNex.Core.Factories.Models;
using QuaveNex.Core.Metrics;
using QuaveNex.Core.ModelEditActions;
using QuaveNex.Core.Models;
using QuaveNex.Core.Pipeline;
using QuaveNex.Core.Pipeline.CreationData;
using Xunit;
using static QuaveNex.Core.Constants.Enums;
using Point = BH.oM.Geometry.Point;

namespace QuaveNex.Tests
{
    /// <summary>
    /// The core jobs, run through CoreModelEditStepLibrary in the order QuaveNex.RhinoInterface's ModelBuilderPipelines calls it,
    /// on two 90 x 90 blocks between five 10 m roads (blocks x 5..95 and 105..195, y 5..95).
    /// </summary>
    public class CoreTests
    {
        /// <summary>
        /// Every helper and assertion reads and writes this one static model, so state set by one
        /// test stays there until the next constructor clears it.
        /// </summary>
        static CoreModel M => CoreModelSingelton.Instance;

        /// <summary>
        /// xUnit builds a new instance for each test, so this clear runs before every test,
        /// whichever tests ran before it.
        /// </summary>
        public CoreTests() => CoreModelEditStepLibrary.ClearCoreModel();

        static Point P(double x, double y, double z = 0) => Create.Point(x, y, z);

        static Polyline Rect(double x0, double y0, double x1, double y1, double z = 0) =>
            Create.Polyline(new[] { P(x0, y0, z), P(x1, y0, z), P(x1, y1, z), P(x0, y1, z), P(x0, y0, z) });

        /// <summary>
        /// The default width of 10 puts 5 on each side of the centre line, which is what cuts the
        /// blocks down to 5..95 and 105..195.
        /// </summary>
        static TransitData Road(double x0, double y0, double x1, double y1, double width = 10) =>
            new(Create.Line(P(x0, y0), P(x1, y1)), Guid.NewGuid(), width);

        /// <summary>
        /// The horizontal roads at y = 0 and 100 and the vertical ones at x = 0, 100 and 200
        /// enclose two 90 x 90 blocks, so each parcel is 8100. Their centre lines total 2 x 300 + 3
        /// x 200 = 1200.
        /// </summary>
        static List<TransitData> TwoBlocks() => new()
        {
            Road(-50, 0, 250, 0), Road(-50, 100, 250, 100), Road(0, -50, 0, 150), Road(100, -50, 100, 150), Road(200, -50, 200, 150),
        };

        // As ModelBuilderPipelines.AddOrUpdateRoadPipeline.
        static void AddRoads(List<TransitData> roads)
        {
            // For ids the model does not hold yet, nothing is removed; the call then returns
            // false, as a later test checks.
            CoreModelEditStepLibrary.TryRemoveRoad(roads);
            CoreModelEditStepLibrary.AddOrUpdateRoad(roads);
            Rebuild();
        }

        static void Rebuild()
        {
            // Dividers cut the parcels made in the step before, and building uses are then read
            // from the parcels that result.
            CoreModelEditStepLibrary.RecalculateParcelsAndRoadRoWs();
            CoreModelEditStepLibrary.DivideParcelsAndTransit();
            CoreModelEditStepLibrary.RefreshBuildingUse();
        }

        // As ModelBuilderPipelines.AddOrUpdateParcelDividerPipeline.
        static void AddDividers(List<DividerData> dividers)
        {
            CoreModelEditStepLibrary.TryRemoveDividers(dividers);
            CoreModelEditStepLibrary.AddDividers(dividers);
            Rebuild();
        }

        // As ModelBuilderPipelines.AddOrUpdateBuildingPipeline.
        static void AddBuildings(params BuildingData[] buildings)
        {
            // Only the use and metrics refresh follow; parcels are not rebuilt, since buildings do
            // not change them.
            CoreModelEditStepLibrary.AddOrUpdateBuilding(buildings.ToList());
            CoreModelEditStepLibrary.RefreshBuildingUse();
            CoreModelEditStepLibrary.RefreshStudyAreaMetrics();
        }

        /// <summary>
        /// A box with the given number of floors, each floor height high. It has one floor plate
        /// per floor, set at z = i x height. For example, a 20 x 20 block with 2 floors has plates
        /// at z = 0 and 3, giving 800 of floor area.
        /// </summary>
        static BuildingData Block(double x0, double y0, double x1, double y1, int floors, double height = 3)
        {
            Mesh envelope = BuildingLayoutFactoryBase.CreateEnvelopeMesh(Create.PolyCurve(new[] { Rect(x0, y0, x1, y1) }), floors, height);
            var plates = Enumerable.Range(0, floors).Select(i => Create.PlanarSurface(Rect(x0, y0, x1, y1, i * height))).ToList();
            return new BuildingData(envelope, plates, Guid.NewGuid(), Guid.Empty, height);
        }

        /// <summary>
        /// Finds the parcel holding the point (x, 50): x = 50 gives the west block and x = 150 the
        /// east one. Single throws if no parcel, or more than one, contains the point.
        /// </summary>
        static Parcel ParcelAt(double x) => M.Parcels.Single(p => p.Boundary.ExternalBoundary.IIsContaining(new List<Point> { P(x, 50) }));

        /// <summary>
        /// Rounding to 3 places and sorting make the comparison independent of parcel order and of
        /// small floating-point error.
        /// </summary>
        static List<double> Areas(IEnumerable<Parcel> parcels) => parcels.Select(p => Math.Round(p.Area(), 3)).OrderBy(a => a).ToList();

        [Fact]
        public void RoadsBecomeRightOfWaysAndTheLandBetweenThemParcels()
        {
            AddRoads(TwoBlocks());

            // Five roads, but their widened strips join into one right of way.
            Assert.Equal(5, M.Roads.Count);
            Assert.Single(M.ROWs);
            Assert.Equal(new List<double> { 8100, 8100 }, Areas(M.Parcels));
            Assert.All(M.Parcels, p => Assert.Equal("Undefined", p.LandUse.Name));
        }

        [Fact]
        public void DividerSplitsParcelAndThePiecesKeepItsUse()
        {
            AddRoads(TwoBlocks());
            // The use is set first, so the check after dividing shows that both halves inherit it.
            CoreModelEditStepLibrary.UpdateParcelUse(new List<Guid> { ParcelAt(50).ClientModelId }, "Retail");

            AddDividers(new List<DividerData> { new(Create.Line(P(50, -10), P(50, 110)), Guid.NewGuid()) });

            // The line at x = 50 cuts the west block (5..95) into two 45 x 90 pieces of 4050 each;
            // the east block stays 8100.
            Assert.Equal(new List<double> { 4050, 4050, 8100 }, Areas(M.Parcels));
            Assert.Equal(new List<double> { 4050, 4050 }, Areas(M.Parcels.Where(p => p.LandUse.Name == "Retail")));
        }

        [Fact]
        public void StudyAreaMetricsCountOnlyWhatLiesInside()
        {
            AddRoads(TwoBlocks());
            AddBuildings(Block(40, 40, 60, 60, 2), Block(140, 40, 160, 60, 3));
            // As ModelBuilderPipelines.AddStudyAreaPipeline, then the metrics refresh of RhinoOutputPipeline.
            CoreModelEditStepLibrary.AddOrUpdateStudyArea(new List<StudyData> { new(Rect(2, 2, 98, 98), Guid.NewGuid(), "West") });
            Rebuild();
            CoreModelEditStepLibrary.RefreshStudyAreaMetrics();

            // The study rectangle 2..98 is 96 x 96 = 9216 and holds the whole west block (8100).
            // It also holds the first building: 20 x 20 x 2 floors = 800. No road centre line lies
            // inside it, so it has no transit metrics.
            var west = M.Studies.Single(s => s.Name == "West").Metrics;
            var all = M.ProjectWideStudy().Metrics;
            Assert.Equal(2, M.Parcels.Count);
            Assert.Equal(96 * 96, west.BoundedArea, 6);
            Assert.Equal(8100, west.DevelopableArea, 6);
            Assert.Equal(800, west.BuiltArea, 6);
            Assert.Empty(west.TransitMetrics);
            // Project-wide figures: 2 x 8100 = 16200 developable; 800 + 20 x 20 x 3 floors = 2000
            // built; all five roads in one 10 m width group, 1200 long.
            Assert.Equal(16200, all.DevelopableArea, 6);
            Assert.Equal(2000, all.BuiltArea, 6);
            Assert.Equal(1200, Assert.Single(all.TransitMetrics).RunningLength, 6);
        }

        [Fact]
        public void ParcelUseChangesByIdAndUnknownNamesFallBackToUndefined()
        {
            AddRoads(TwoBlocks());
            AddBuildings(Block(40, 40, 60, 60, 2));
            // As ModelBuilderPipelines.ChangeParcelUsePipeline.
            CoreModelEditStepLibrary.UpdateParcelUse(new List<Guid> { ParcelAt(50).ClientModelId }, "Office");
            CoreModelEditStepLibrary.RefreshBuildingUse();

            Assert.Equal("Office", ParcelAt(50).LandUse.Name);
            Assert.Equal("Undefined", ParcelAt(150).LandUse.Name);
            Assert.Equal("Office", Assert.Single(M.Buildings).Use.Name);

            // An unknown name does not throw: the parcel falls back to Undefined, and so does the
            // building on it once uses are refreshed.
            CoreModelEditStepLibrary.UpdateParcelUse(new List<Guid> { ParcelAt(50).ClientModelId }, "No such use");
            CoreModelEditStepLibrary.RefreshBuildingUse();

            Assert.Equal("Undefined", ParcelAt(50).LandUse.Name);
            Assert.Equal("Undefined", M.Buildings[0].Use.Name);
        }

        [Fact]
        public void LanduseListAddEditRemoveAndClear()
        {
            AddRoads(TwoBlocks());
            var farm = new LanduseData("Farm", Color.Green, Guid.NewGuid());

            LanduseActions.Run(new List<LanduseData> { farm }, EditType.Add);
            // Edit finds the use by id, so the new name replaces "Farm" on the same entry.
            LanduseActions.Run(new List<LanduseData> { new("Orchard", Color.Olive, farm.Id) }, EditType.Edit);
            Assert.Equal("Orchard", M.Landuses.Single(l => l.Id == farm.Id).Name);

            CoreModelEditStepLibrary.UpdateParcelUse(new List<Guid> { ParcelAt(50).ClientModelId }, "Orchard");
            // Remove matches on the id, even though the object passed still carries the old name
            // "Farm". The parcel that used "Orchard" falls back to Undefined.
            LanduseActions.Run(new List<LanduseData> { farm }, EditType.Remove);
            Assert.DoesNotContain(M.Landuses, l => l.Id == farm.Id);
            Assert.Equal("Undefined", ParcelAt(50).LandUse.Name);

            // ClearAll takes an empty list and still leaves the Undefined use behind.
            LanduseActions.Run(new List<LanduseData>(), EditType.ClearAll);
            Assert.Equal("Undefined", Assert.Single(M.Landuses).Name);
        }

        [Fact]
        public void BuildingTakesTheUseOfTheSmallestParcelHoldingIt()
        {
            var retail = M.Landuses.Single(l => l.Name == "Retail");
            var office = M.Landuses.Single(l => l.Name == "Office");
            // These parcels are added straight to the model, with no roads or rebuild, so the
            // building lookup works on exactly these two.
            M.Parcels.Add(new Parcel(Create.PlanarSurface(Rect(0, 0, 100, 100)), retail));
            var inner = new Parcel(Create.PlanarSurface(Rect(20, 20, 60, 60)), office);
            M.Parcels.Add(inner);

            // The first building (30..50) lies in both the 100 x 100 Retail parcel and the 40 x 40
            // Office one, and takes the smaller. The second (200..210) lies in neither.
            AddBuildings(Block(30, 30, 50, 50, 2), Block(200, 200, 210, 210, 1));

            Assert.Equal("Office", M.Buildings[0].Use.Name);
            Assert.Equal(inner.CoreModelId, M.Buildings[0].HostParcelCoreModelId);
            Assert.Equal("Undefined", M.Buildings[1].Use.Name);
        }

        [Fact]
        public void AutomaticBuildingsStayWithinSetbackHeightAndAskedFloorArea()
        {
            AddRoads(TwoBlocks());
            Parcel west = ParcelAt(50), east = ParcelAt(150);
            // As AutoBuildingMessage: floor depth 12, setback 5, height 20, length 40, floor height 3.
            BuildingLayout row = new PrimarySiteAxisBuildingFactory(new PrimaryAxisBuildingData(12, BuildingTargetMode.FAR, 0, 0.5, 5, 20, 40, 12, 3))
                .Generate(west.Boundary.ExternalBoundary, west.CoreModelId);
            BuildingLayout peripheral = new PeripheralBuildingFactory(new AutoPeripheralBuildingData(12, 12, BuildingTargetMode.GFA, 3000, 0, 5, 20, 40, 12, 3))
                .Generate(east.Boundary.ExternalBoundary, east.CoreModelId);
            // As ModelBuilderPipelines.AutoGenerateBuildingsOnParcel.
            var layouts = new List<BuildingLayout> { row, peripheral };
            CoreModelEditStepLibrary.RemoveBuildingsOnParcels(layouts);
            CoreModelEditStepLibrary.AddOrUpdateBuilding(layouts.SelectMany(x => x.Buildings).ToList());
            CoreModelEditStepLibrary.RefreshBuildingUse();

            // The asked area is 0.5 x 8100 = 4050 for the FAR-driven row, and 3000 for the
            // GFA-driven peripheral layout. A 5 setback inside a block that spans 5..95 leaves
            // 10..90, hence x0 + 80 and the y range 10..90.
            foreach ((BuildingLayout layout, double x0, double asked) in new[] { (row, 10.0, 4050.0), (peripheral, 110.0, 3000.0) })
            {
                Assert.NotEmpty(layout.Buildings);
                var points = layout.Buildings.SelectMany(b => b.Envelope.Vertices).ToList();
                Assert.All(points, p => Assert.InRange(p.X, x0 - 1e-6, x0 + 80 + 1e-6));
                Assert.All(points, p => Assert.InRange(p.Y, 10 - 1e-6, 90 + 1e-6));
                Assert.All(points, p => Assert.InRange(p.Z, -1e-6, 20));
                double gfa = layout.Buildings.Sum(b => b.BUA());
                // A layout may fall short of the asked area, but here not by more than half, and
                // it never goes above it.
                Assert.InRange(gfa, asked / 2, asked + 1e-6);
            }
            // RemoveBuildingsOnParcels cleared both parcels before the add, so every building in
            // the model comes from these two layouts.
            Assert.Equal(M.Buildings.Count, M.Buildings.Count(b => b.HostParcelCoreModelId == west.CoreModelId || b.HostParcelCoreModelId == east.CoreModelId));
            // Each row building is one width (12) along the axis and at most the maximum length (40) across it.
            Assert.All(row.Buildings, b => Assert.InRange(Math.Max(b.Envelope.Vertices.Max(p => p.X) - b.Envelope.Vertices.Min(p => p.X), b.Envelope.Vertices.Max(p => p.Y) - b.Envelope.Vertices.Min(p => p.Y)), 0, 40 + 1e-6));
        }

        [Fact]
        public void BuildingsAlongRoadStopAtTheAskedFloorArea()
        {
            // One-floor 8 x 8 buildings (64 each) set every 10 along the site's bottom edge; 150 asked.
            var definition = BuildingDefinition.FromFootprint(Create.PolyCurve(new[] { Rect(-4, 1, 4, 9) }), 1, 3, 10);
            // Each footprint is 8 x 8 with one floor, so 64 each: two give 128 and a third would
            // give 192, more than the 150 asked.
            var factory = new BuildingsAlongRoadFactory(new BuildingAlongRoadConfig(new List<BuildingDefinition> { definition }, BuildingTargetMode.GFA, 150, null, 1));

            BuildingLayout layout = factory.Generate(Create.PolyCurve(new[] { Rect(0, 0, 100, 100) }), Create.PolyCurve(new[] { Create.Line(P(0, 0), P(100, 0)) }));

            Assert.Equal(2, layout.Buildings.Count);
        }

        [Fact]
        public void ExcelReportHoldsTheModelAreas()
        {
            AddRoads(TwoBlocks());
            CoreModelEditStepLibrary.UpdateParcelUse(new List<Guid> { ParcelAt(50).ClientModelId }, "Retail");
            AddBuildings(Block(40, 40, 60, 60, 2));
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "_Excel Export.xlsx");

            // As ExportExcel.
            new ProjectReport(path, M.ProjectWideStudy().Metrics, M.Studies).WriteExcelFile();

            using var workbook = new XLWorkbook(path);
            IXLWorksheet sheet = workbook.Worksheet(1);
            // Rows 7 and 8 hold one land use each, keyed here by the name in column 1. The Retail
            // row gets 8100 of area and the 800 built on it; the Undefined row gets 8100 and
            // nothing built.
            var landuses = new[] { 7, 8 }.ToDictionary(r => sheet.Cell(r, 1).GetString(), r => (area: sheet.Cell(r, 3).GetDouble(), built: sheet.Cell(r, 5).GetDouble()));
            Assert.Equal((8100.0, 800.0), landuses["Retail"]);
            Assert.Equal((8100.0, 0.0), landuses["Undefined"]);
            Assert.Equal(16200, sheet.Cell(9, 3).GetDouble(), 6);
            // Column 7 of the total row holds built area over total area: 800 / 16200.
            Assert.Equal(800.0 / 16200, sheet.Cell(9, 7).GetDouble(), 6);
            Assert.Equal("Road - 10m", sheet.Cell(13, 1).GetString());
            Assert.Equal(1200, sheet.Cell(13, 3).GetDouble(), 6);
            // The road row groups roads by width: 1200 of length times the 10 m width gives 12000.
            Assert.Equal(12000, sheet.Cell(13, 5).GetDouble(), 6);
            Assert.Equal("All", sheet.Cell(18, 1).GetString());
            Assert.Equal(16200, sheet.Cell(18, 4).GetDouble(), 6);
            File.Delete(path);
        }

        [Fact]
        public void ExcelReportTakesShareOfTheWholeProjectStudyWhereverItIsListed()
        {
            AddRoads(TwoBlocks());
            CoreModelEditStepLibrary.AddOrUpdateStudyArea(new List<StudyData> { new(Rect(2, 2, 98, 98), Guid.NewGuid(), "West") });
            Rebuild();
            CoreModelEditStepLibrary.RefreshStudyAreaMetrics();
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "_Excel Export.xlsx");

            // The studies are written in reverse order, yet West's value is still 8100 / 16200 =
            // 0.5 of the whole project.
            new ProjectReport(path, M.ProjectWideStudy().Metrics, M.Studies.AsEnumerable().Reverse().ToList()).WriteExcelFile();

            using var workbook = new XLWorkbook(path);
            IXLWorksheet sheet = workbook.Worksheet(1);
            Assert.Equal("West", sheet.Cell(17, 1).GetString());
            Assert.Equal(0.5, sheet.Cell(17, 5).GetDouble(), 6);
            File.Delete(path);
        }

        [Fact]
        public void ExcelReportTakesManyRoadWidths()
        {
            // Twenty-seven roads, each with its own width from 1 to 27, so the report must build
            // twenty-seven width groups.
            var roads = Enumerable.Range(1, 27).Select(w => new Road(Create.PolyCurve(new[] { Create.Line(P(0, w * 100), P(100, w * 100)) }), Guid.NewGuid(), w)).ToList();
            var all = new StudyArea(null, Guid.NewGuid(), "All", new List<Parcel>(), new List<Building>(), roads);

            // Only the constructor runs; WriteExcelFile is not called, so no file is written to
            // that path.
            var error = Record.Exception(() => new ProjectReport("unused.xlsx", all.Metrics, new List<StudyArea> { all }));

            Assert.Null(error);
        }

        [Fact]
        public void UndoAndRedoRestoreTheModel()
        {
            AddRoads(TwoBlocks());
            AddBuildings(Block(40, 40, 60, 60, 2));
            // This is the state Undo must return to: two undivided Undefined parcels, five roads
            // and one 800 building.
            CoreModelEditStepLibrary.StoreHistory();
            AddDividers(new List<DividerData> { new(Create.Line(P(50, -10), P(50, 110)), Guid.NewGuid()) });
            CoreModelEditStepLibrary.UpdateParcelUse(M.Parcels.Select(p => p.ClientModelId).ToList(), "Retail");
            CoreModelEditStepLibrary.StoreHistory(); // stored after each edit, as QuaveNex.RhinoInterface's output does

            // One Undo steps back from the last stored entry to the one before it, dropping the
            // divider and the Retail uses together.
            Assert.True(HistoryAction.Undo());
            Assert.Equal(new List<double> { 8100, 8100 }, Areas(M.Parcels));
            Assert.All(M.Parcels, p => Assert.Equal("Undefined", p.LandUse.Name));
            Assert.Equal(5, M.Roads.Count);
            Assert.Equal(800, Assert.Single(M.Buildings).BUA(), 6);
            // The land-use list also goes back to the initial set.
            Assert.Equal(AppLanduses.InitialUses.Count, M.Landuses.Count);

            Assert.True(HistoryAction.Redo());
            Assert.Equal(3, M.Parcels.Count);
            Assert.All(M.Parcels, p => Assert.Equal("Retail", p.LandUse.Name));
            Assert.Single(M.Dividers);
        }

        [Fact]
        public void RejectedRoadsAddNothingAndUnknownIdsRemoveNothing()
        {
            // A road of width 0 is rejected, so no roads, right of way or parcels appear.
            AddRoads(new List<TransitData> { Road(0, 0, 100, 0, width: 0) });

            Assert.Empty(M.Roads);
            Assert.Empty(M.Parcels);
            Assert.False(CoreModelEditStepLibrary.TryRemoveRoad(new List<TransitData> { Road(0, 0, 1, 0) }));
            Assert.False(CoreModelEditStepLibrary.TryRemoveDividers(new List<DividerData> { new(Create.Line(P(0, 0), P(1, 0)), Guid.NewGuid()) }));
        }

        [Fact]
        public void UndefinedUseCannotBeRenamedOrRemoved()
        {
            Landuse undefined = M.GetUndefinedUse();

            // Neither the rename nor the removal by the Undefined use's id changes it; it keeps
            // its name and stays in the list.
            LanduseActions.Run(new List<LanduseData> { new("Renamed", Color.Red, undefined.Id) }, EditType.Edit);
            LanduseActions.Run(new List<LanduseData> { new("Undefined", Color.Red, undefined.Id) }, EditType.Remove);

            Assert.Equal("Undefined", M.GetUndefinedUse().Name);
            Assert.Contains(undefined, M.Landuses);
        }

        [Fact]
        public void AutomaticBuildingsGiveNothingWhereSetbackOrAskedAreaLeaveNoRoom()
        {
            var tooSmall = new PeripheralBuildingFactory(new AutoPeripheralBuildingData(12, 12, BuildingTargetMode.GFA, 3000, 0, 5, 20, 40, 12, 3));
            // With a setback of 5, an 8 x 8 site has no room left at all, and a 14 x 14 site
            // leaves only 4 x 4. For both, the factory returns null rather than an empty layout.
            Assert.Null(tooSmall.Generate(Rect(0, 0, 8, 8)));
            Assert.Null(tooSmall.Generate(Rect(0, 0, 14, 14)));

            var tinyTarget = new PrimarySiteAxisBuildingFactory(new PrimaryAxisBuildingData(12, BuildingTargetMode.GFA, 10, 0, 5, 20, 40, 12, 3));
            // Unlike the peripheral factory, this one returns a layout, but one with no buildings,
            // when the asked area of 10 leaves no room.
            Assert.Empty(tinyTarget.Generate(Rect(0, 0, 90, 90)).Buildings);
        }

        [Fact]
        public void ActionsThrowForEditKindsTheyDoNotHandle()
        {
            Assert.Throws<NotImplementedException>(() => BuildingAction.Run(new(), EditType.Edit));
            Assert.Throws<NotImplementedException>(() => new DividerAction().Run(new(), EditType.Divide));
            Assert.Throws<NotImplementedException>(() => StudyAreaAction.Run(new(), EditType.Divide));
            Assert.Throws<NotImplementedException>(() => new ParcelAction().Run(EditType.ClearAll));
        }

        [Fact]
        public void ParcelEditsLeaveUnlistedParcelsAlone()
        {
            AddRoads(TwoBlocks());

            // Only the listed west parcel is cut, even though the line also reaches past it; the
            // east parcel keeps its 8100.
            new ParcelAction().Run(EditType.Divide, null, new List<Guid> { ParcelAt(50).ClientModelId }, null, new List<ICurve> { Create.Line(P(50, -10), P(50, 110)) });
            Assert.Equal(new List<double> { 4050, 4050, 8100 }, Areas(M.Parcels));

            // Adding with the id of a parcel already held leaves the count at three.
            new ParcelAction().Run(EditType.Add, null, new List<Guid> { ParcelAt(150).CoreModelId });
            Assert.Equal(3, M.Parcels.Count);
        }

        [Fact]
        public void MetricsTakeBuildingsWithoutFloorPlates()
        {
            var plateless = new Building(BuildingLayoutFactoryBase.CreateEnvelopeMesh(Create.PolyCurve(new[] { Rect(0, 0, 10, 10) }), 1, 3), new List<PlanarSurface>(), 3);

            // A building with no floor plates contributes 0 to built coverage instead of making
            // the metrics fail.
            Assert.Equal(0, new StudyAreaMetrics(null, new List<Parcel>(), new List<Building> { plateless }, new List<Road>()).BuiltCoverageArea);
        }

        [Fact]
        public void RoadNetworkGivesEachRoadItsRightOfWay()
        {
            var road = new Road(Create.PolyCurve(new[] { Create.Line(P(0, 0), P(100, 0)) }), Guid.NewGuid(), 10);

            var network = new RoadNetwork(new List<Road> { road });

            Assert.True(road.IsValid());
            // A 100 long road of width 10 gives a right of way of 100 x 10 = 1000.
            Assert.Equal(1000, Assert.Single(network.CombinedRoWs).Area(), 6);
        }

        [Fact]
        public void SecondBoundaryCalculationSkipsRoadsWithoutRightOfWay()
        {
            var cleared = new Road(Create.PolyCurve(new[] { Create.Line(P(0, 0), P(100, 0)) }), Guid.NewGuid(), 10);
            // The first road's right of way is cleared here, so only the road at y = 50 can yield
            // a road surface.
            cleared.ResetRoW();
            var roads = new List<Road> { cleared, new(Create.PolyCurve(new[] { Create.Line(P(0, 50), P(100, 50)) }), Guid.NewGuid(), 10) };

            CoreModelEditStepLibrary.CalculateParcelAndRoadBoundaries2(roads, out List<PlanarSurface> roadSrfs, out _);

            Assert.Single(roadSrfs);
        }
    }
}
