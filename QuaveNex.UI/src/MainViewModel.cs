/*
 * Acts as the WPF view model for a Rhino plug-in panel. It turns selected Rhino geometry into
 * study areas, roads, parcel dividers, parcel land uses and buildings, and charts the resulting
 * metrics. A command reads the current Rhino selection, filters or validates it, and hands the
 * accepted items to a ModelBuilderPipelines call together with the current AppMode; most commands
 * then call RefreshActiveStudyAndMetrics so the chart series are rebuilt from CoreModel. The
 * expander properties drive a single AppMode: opening one expander closes the others through their
 * own setters, and closing the active one returns to None and locks the model layers. The active
 * study is shared state, kept in step by name and by Id, and setting it regenerates the land-use
 * and road charts.
 */
using QuaveNex.Core.Constants;
using QuaveNex.Core.Constants.Enums;
using QuaveNex.Core.Models;
using QuaveNex.Core.Pipeline.CreationData;
using QuaveNex.Core.Constants;
using QuaveNex.Core.Extensions;
using QuaveNex.Core.Metrics;
using QuaveNex.Core.Models;
using QuaveNex.UI.Constants;
using QuaveNex.UI.Constants.Enums;
using QuaveNex.UI.CoreModelInterface;
using QuaveNex.UI.Extensions;
using QuaveNex.UI.Helpers;
using QuaveNex.UI.InputValidation.Validators;
using QuaveNex.UI.Models;
using QuaveNex.UI.RhinoBHoMInterop;
using BH.Engine.Geometry;
using LiveCharts;
using LiveCharts.Wpf;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Color = System.Drawing.Color;
using MessageBox = System.Windows.Forms.MessageBox;
using Point = System.Drawing.Point;

namespace QuaveNex.UI
{
    /// <summary>
    /// Holds the panel state bound by the view and the commands that act on the active Rhino
    /// document, with study data read from the static CoreModel.
    /// </summary>
    public class MainViewModel : ViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Placeholder shown in the study-name box; AddStudyArea_Exec refuses it as a study name.
        /// </summary>
        private static readonly string _defaultStudyAreaNameTextBox = "Enter name";
        private VMActiveParcelsDetails _activeParcelsMetrics;
        private bool _appEnabled;
        private bool _roadExpanderOpen;
        private bool _landuseExpanderOpen;
        private bool _exportsExpanderOpen;
        private bool _buildingsExpanderOpen;
        private bool _studyAreaExpanderOpen;
        private bool _enableFloorCountSlider = true;
        private bool _buttonToggle = true;
        private double _roadWidth = 3;
        /// <summary>
        /// Names the mode of the open expander, or None when no expander is active; it is passed to
        /// every pipeline call and consulted by SetAppMode.
        /// </summary>
        public AppMode AppMode = AppMode.None;
        private int _activeBuildingFloorCount = 3;
        private double _activeBuildingFloorHeight = 3;
        private double _activeBuildingHeight;
        private Landuse _selectedLanduse;
        /// <summary>
        /// The starting brush uses the Default land-use colour until SelectedLandUse is first
        /// assigned.
        /// </summary>
        private SolidColorBrush _selectedLandUseColour = new SolidColorBrush(AppColours.LandUseColours[Landuse.Default].ToWindowsMediaColor());
        private bool _buildingFootprintSelectorModeActive = true;
        private bool _buildingMassSelectorModeActive = false;
        private StudyArea _activeStudy;
        private SeriesCollection _roadLengthSeries;
        private SeriesCollection _roadAreaSeries;
        private SeriesCollection _parcelSeriesCollection;
        /// <summary>
        /// Starts as the placeholder; the constructor replaces it with the first study's name.
        /// </summary>
        private string _activeStudyAreaName = _defaultStudyAreaNameTextBox;
        private List<string> _studyAreasNames = new List<string>();
        private double _graphHeight = 100;
        private bool _parcelsOrTransit;
        /// <summary>
        /// Built at construction from the active document's name, so it first points into the
        /// user's Documents folder; SetExcelPath_Exec replaces it and substitutes "Untitled" for an
        /// empty name.
        /// </summary>
        private string _excelPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
            RhinoDoc.ActiveDoc.Name + "_ProjectReport.xlsx");
        /// <summary>
        /// False charts parcel land area and true charts built-up area (BUA), as read by
        /// UpdateLandUseGraphData.
        /// </summary>
        private bool _builtOrLandArea;

        /// <summary>
        /// Commands are wired first, then the studies are reset and the first one is made active,
        /// which builds the charts.
        /// </summary>
        public MainViewModel()
        {
            AddOrUpdateRoads_Cmd = new RelayCommand(AddOrUpdateRoads_Exec);
            UpdateBuilding_Cmd = new RelayCommand(UpdateBuilding_Exec);
            AddStudyArea_Cmd = new RelayCommand(AddStudyArea_Exec);
            Test_Cmd = new RelayCommand(Test_Exec);
            ChangeParcelUse_Cmd = new RelayCommand(ChangeParcelUse_Exec);
            ExportExcel_Cmd = new RelayCommand(ExportExcel_Exec);
            ToggleEnableApp_Cmd = new RelayCommand(ToggleEnableApp_Exec);
            SetExcelPath_Cmd = new RelayCommand(SetExcelPath_Exec);
            AddParcelDivider_Cmd = new RelayCommand(AddParcelDivider_Exec);
            ContactMe_Cmd = new RelayCommand(ContactMe_Exec);

            CoreModel.ResetStudyAreas();
            // FirstOrDefault yields null on an empty list, and the Name read below then needs at
            // least one study to exist after the reset.
            ActiveStudy = CoreModel.Studies.FirstOrDefault();

            StudyAreasNames = CoreModel.Studies.Select(s => s.Name).ToList();
            // Setting the name last looks the study up by name again and, on a match, assigns
            // ActiveStudy and redraws the charts a second time.
            ActiveStudyAreaName = ActiveStudy.Name;
        }

        #region GuiBoundProperties

        public bool EnableFloorCountSlider
        {
            get
            {
                return _enableFloorCountSlider;
            }
            set
            {
                _enableFloorCountSlider = value;
                OnPropertyChanged(nameof(EnableFloorCountSlider));
            }
        }

        public VMActiveParcelsDetails ActiveParcelMetrics
        {
            get
            {
                return _activeParcelsMetrics;
            }
            set
            {
                _activeParcelsMetrics = value;
                OnPropertyChanged(nameof(ActiveParcelMetrics));
            }
        }

        /// <summary>
        /// Exposes the flag as the text "True" or "False"; any assignment flips the flag and
        /// ignores the assigned value, so two assignments return it to where it started.
        /// </summary>
        public string ButtonToggle
        {
            get
            {
                return _buttonToggle.ToString();
            }
            set
            {
                _buttonToggle = !_buttonToggle;
                OnPropertyChanged(nameof(ButtonToggle));
            }
        }

        public double RoadWidth
        {
            get
            {
                return _roadWidth;
            }
            set
            {
                // The helper checks the value's string form; a rejected value resets the width to
                // 3 rather than keeping the previous width.
                if (UI.Helpers.InputHelpers.IsNumber(value.ToString()))
                {
                    _roadWidth = value;
                }
                else
                {
                    _roadWidth = 3;
                }
                OnPropertyChanged(nameof(RoadWidth));
            }
        }

        /// <summary>
        /// Flipped by ToggleEnableApp_Exec, which also decides whether the model layers are locked.
        /// </summary>
        public bool AppEnabled
        {
            get
            {
                return _appEnabled;
            }
            set
            {
                _appEnabled = value;
                OnPropertyChanged(nameof(AppEnabled));
            }
        }

        public bool RoadExpanderOpen
        {
            get
            {
                return _roadExpanderOpen;
            }
            set
            {
                // The field is stored before SetAppMode runs because SetAppMode reads every
                // expander property to decide which ones to close.
                _roadExpanderOpen = value;
                OnPropertyChanged(nameof(RoadExpanderOpen));
                SetAppMode(AppMode.Transit, RoadExpanderOpen);
            }
        }

        public bool LanduseExpanderOpen
        {
            get
            {
                return _landuseExpanderOpen;
            }
            set
            {
                // Same ordering as the road expander: store, notify, then let SetAppMode close the
                // others or fall back to None.
                _landuseExpanderOpen = value;
                OnPropertyChanged(nameof(LanduseExpanderOpen));
                SetAppMode(AppMode.LandUse, LanduseExpanderOpen);
            }
        }

        public bool ExportsExpanderOpen
        {
            get
            {
                return _exportsExpanderOpen;
            }
            set
            {
                _exportsExpanderOpen = value;
                OnPropertyChanged(nameof(ExportsExpanderOpen));
                SetAppMode(AppMode.Export, ExportsExpanderOpen);
            }
        }

        public bool BuildingsExpanderOpen
        {
            get
            {
                return _buildingsExpanderOpen;
            }
            set
            {
                _buildingsExpanderOpen = value;
                OnPropertyChanged(nameof(BuildingsExpanderOpen));
                SetAppMode(AppMode.Building, BuildingsExpanderOpen);
            }
        }

        public bool StudyAreaExpanderOpen
        {
            get
            {
                return _studyAreaExpanderOpen;
            }
            set
            {
                // Closing this expander while it is the active one returns AppMode to None and
                // locks the model layers.
                _studyAreaExpanderOpen = value;
                OnPropertyChanged(nameof(StudyAreaExpanderOpen));
                SetAppMode(AppMode.StudyArea, StudyAreaExpanderOpen);
            }
        }

        public int ActiveBuildingFloorCount
        {
            get
            {
                return _activeBuildingFloorCount;
            }
            set
            {
                // Each change recomputes ActiveBuildingHeight from the new count and the current
                // floor height, e.g. 4 floors at 3 give 12.
                _activeBuildingFloorCount = value;
                OnPropertyChanged(nameof(ActiveBuildingFloorCount));
                UpdateBuildingHeight(_activeBuildingFloorCount, ActiveBuildingFloorHeight);
            }
        }

        public double ActiveBuildingFloorHeight
        {
            get
            {
                return _activeBuildingFloorHeight;
            }
            set
            {
                // Rounded to two decimals before use, so 3.256 becomes 3.26 and 4 floors then give
                // 13.04.
                _activeBuildingFloorHeight = Math.Round(value, 2);
                OnPropertyChanged(nameof(ActiveBuildingFloorHeight));
                UpdateBuildingHeight(ActiveBuildingFloorCount, _activeBuildingFloorHeight);
            }
        }

        public double ActiveBuildingHeight
        {
            get
            {
                return _activeBuildingHeight;
            }
            set
            {
                // Rounding to two decimals here also covers products such as 3 × 3.33, which yield
                // 9.99 rather than a long fraction.
                _activeBuildingHeight = Math.Round(value,2);
                OnPropertyChanged(nameof(ActiveBuildingHeight));
            }
        }

        public Landuse SelectedLandUse
        {
            get
            {
                return _selectedLanduse;
            }
            set
            {
                _selectedLanduse = value;
                OnPropertyChanged(nameof(SelectedLandUse));
                // The colour swatch follows the chosen land use, falling back to Default when the
                // use has no colour entry.
                UpdateSelectedLanduseColour(_selectedLanduse);
            }
        }

        public SolidColorBrush SelectedLandUseColour
        {
            get
            {
                return _selectedLandUseColour;
            }
            set
            {
                _selectedLandUseColour = value;
                OnPropertyChanged(nameof(SelectedLandUseColour));
            }
        }

        /// <summary>
        /// Every Landuse value in enum declaration order, offered as the selectable list.
        /// </summary>
        public List<Landuse> LandUses { get; set; } = Enum.GetValues(typeof(Landuse)).Cast<Landuse>().ToList();

        /// <summary>
        /// Read by UpdateBuilding_Exec to tell the validator whether selected objects are
        /// footprints or masses.
        /// </summary>
        public BuildingSelectorMode BuildingSelectorMode { get; set; }

        public bool BuildingFootprintSelectorModeActive
        {
            get
            {
                return _buildingFootprintSelectorModeActive;
            }
            set
            {
                // Only a true assignment changes BuildingSelectorMode; setting false leaves the
                // mode as it was, so the newly checked option of the pair wins.
                _buildingFootprintSelectorModeActive = value;
                OnPropertyChanged(nameof(BuildingFootprintSelectorModeActive));
                if (_buildingFootprintSelectorModeActive) { BuildingSelectorMode = BuildingSelectorMode.Footprint; }
            }
        }

        public bool BuildingMassSelectorModeActive
        {
            get
            {
                return _buildingMassSelectorModeActive;
            }
            set
            {
                // Mirrors the footprint flag: a true assignment selects Mass, and a false one
                // changes nothing.
                _buildingMassSelectorModeActive = value;
                OnPropertyChanged(nameof(BuildingMassSelectorModeActive));
                if (_buildingMassSelectorModeActive) { BuildingSelectorMode = BuildingSelectorMode.Mass; }
            }
        }

        public string ActiveStudyAreaName
        {
            get
            {
                return _activeStudyAreaName;
            }
            set
            {
                // A typed name that matches no study only updates the text and keeps the current
                // study, which is how a new name is entered before AddStudyArea_Exec. A matching
                // name switches ActiveStudy and its charts. The match uses string ==, so it is
                // exact and case-sensitive.
                _activeStudyAreaName = value;
                var matchedStudy = CoreModel.Studies.Find(s => s.Name == value);
                if (matchedStudy != null) { ActiveStudy = matchedStudy; }
                OnPropertyChanged(nameof(ActiveStudyAreaName));
            }
        }

        public List<string> StudyAreasNames
        {
            get
            {
                return _studyAreasNames;
            }
            set
            {
                // Replaced with a new list each time, not edited in place, so the bound list sees
                // the change notification with fresh contents.
                _studyAreasNames = value;
                OnPropertyChanged(nameof(StudyAreasNames));
            }
        }

        public StudyArea ActiveStudy
        {
            get
            {
                return _activeStudy;
            }
            set
            {
                // Charts are rebuilt before the change notification; a null study leaves the
                // previous chart series in place.
                _activeStudy = value;
                UpdateDisplayedStudyAreaData(_activeStudy);
                OnPropertyChanged(nameof(ActiveStudy));
            }
        }

        public SeriesCollection RoadLengthSeries
        {
            get
            {
                return _roadLengthSeries;
            }
            set
            {
                // Each chart property receives a new SeriesCollection from the graph builders
                // instead of an edited one.
                _roadLengthSeries = value;
                OnPropertyChanged(nameof(RoadLengthSeries));
            }
        }

        public SeriesCollection RoadAreaSeries
        {
            get
            {
                return _roadAreaSeries;
            }
            set
            {
                _roadAreaSeries = value;
                OnPropertyChanged(nameof(RoadAreaSeries));
            }
        }

        public SeriesCollection ParcelSeriesCollection
        {
            get
            {
                return _parcelSeriesCollection;
            }
            set
            {
                _parcelSeriesCollection = value;
                OnPropertyChanged(nameof(ParcelSeriesCollection));
            }
        }

        public double GraphHeight
        {
            get
            {
                return _graphHeight;
            }
            set
            {
                // Set by UpdateLandUseGraphData from the number of land-use groups.
                _graphHeight = value;
                OnPropertyChanged(nameof(GraphHeight));
            }
        }

        public bool ParcelsOrTransit
        {
            get
            {
                return _parcelsOrTransit;
            }
            set
            {
                _parcelsOrTransit = value;
                OnPropertyChanged(nameof(ParcelsOrTransit));
            }
        }

        public string ExcelPath
        {
            get
            {
                return _excelPath;
            }
            set
            {
                _excelPath = value;
                OnPropertyChanged(nameof(ExcelPath));
            }
        }

        public bool BuiltOrLandArea
        {
            get
            {
                return _builtOrLandArea;
            }
            set
            {
                _builtOrLandArea = value;
                OnPropertyChanged(nameof(BuiltOrLandArea));
                // Re-renders the current study's charts so the land-use columns switch between
                // built-up and land area.
                UpdateDisplayedStudyAreaData(_activeStudy);
            }
        }

        #endregion GuiBoundProperties

        #region Commands

        public ICommand AddOrUpdateRoads_Cmd { get; }
        public ICommand VisualizeModel_Cmd { get; }
        public ICommand UpdateBuilding_Cmd { get; }
        public ICommand AddStudyArea_Cmd { get; }
        public ICommand ChangeParcelUse_Cmd { get; }
        public ICommand ExportExcel_Cmd { get; }
        public ICommand SetExcelPath_Cmd { get; }
        public ICommand Test_Cmd { get; }
        public ICommand ToggleEnableApp_Cmd { get; }
        public ICommand AddParcelDivider_Cmd { get; }
        public ICommand ContactMe_Cmd { get; }

        #endregion Commands

        #region CommandMethods

        /// <summary>
        /// Opens a fixed web page with UseShellExecute so the shell's default handler opens it.
        /// </summary>
        private void ContactMe_Exec(object obj)
        {
            Process.Start(new ProcessStartInfo("https://www.linkedin.com/in/example-profile/") { UseShellExecute = true });
        }

        /// <summary>
        /// Moves usable selected curves onto the divider layer and sends them to the divider
        /// pipeline. Unusable objects are skipped and counted rather than failing the whole
        /// selection.
        /// </summary>
        private void AddParcelDivider_Exec(object obj)
        {
            try
            {
                var doc = RhinoDoc.ActiveDoc;
                // Makes sure the divider layer exists, created with the divider colour if needed,
                // before any curve is moved onto it.
                var dividerLayerIndex = LayerHelpers.CreateOrGetLayerIndex(doc, "QuaveNex::ParcelDivider", LayerConstants.ParcelDividerColour);
                var activeDocumentRhinoObjects = doc.Objects.GetSelectedObjects(false, false).ToList();

                // An empty selection shows the divider instruction text through the catch below.
                if (activeDocumentRhinoObjects.Count == 0) { throw (new System.Exception(UIMessages.AddDividerInstruction)); }

                // Keeps only curves of degree below 2, i.e. lines and polylines; the type test
                // comes first, so the cast in the degree test only ever sees curves.
                var rhinoObjectsToAdd = activeDocumentRhinoObjects
                    .Where(p => p.ObjectType == ObjectType.Curve && (p.Geometry as Rhino.Geometry.Curve).Degree < 2)
                    .ToList();

                // Counts the objects rejected so far, e.g. 5 selected objects including one arc
                // give 1.
                var deletedCount = activeDocumentRhinoObjects.Count - rhinoObjectsToAdd.Count;

                var dividers = new List<DividerData>();
                foreach (var lineObject in rhinoObjectsToAdd)
                {
                    var crv = (lineObject.Geometry as Rhino.Geometry.Curve).ToBHoM2DegreeCrv();
                    // A curve that fails conversion or crosses itself is skipped and counted.
                    // Continuing the example, one self-intersecting polyline raises the count to 2
                    // and leaves 3 dividers.
                    if (crv == null || crv.IIsSelfIntersecting())
                    {
                        deletedCount++;
                        continue;
                    }

                    dividers.Add(new DividerData(crv, lineObject.Id));
                    // Only accepted curves change layer; rejected ones keep their layer.
                    LayerHelpers.ChangeLayer(lineObject, dividerLayerIndex);
                }

                if (deletedCount > 0)
                {
                    // The message reports objects left out of this command; they stay in the
                    // document.
                    MessageBox.Show($"Removed {deletedCount} objects from selection that were either" +
                        $"\n 1. Not lines or polylines " +
                        $"\n 2. Self intersecting");
                }

                // When every object was rejected, the pipeline is not called.
                if (!dividers.Any()) { return; }

                ModelBuilderPipelines.AddOrUpdateParcelDividerPipeline(doc, dividers, AppMode);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Flips AppEnabled and resets AppMode to None before deciding anything else. Disabling
        /// stops with the model layers locked. Enabling reloads the model from the document, makes
        /// the first study active, and applies the layer state for None.
        /// </summary>
        private void ToggleEnableApp_Exec(object obj)
        {
            try
            {
                var doc = RhinoDoc.ActiveDoc;
                AppEnabled = !AppEnabled;
                // Captures whether an expander was active before the mode is cleared, since
                // SetAppMode needs it to close the expanders.
                var wasExpanderOpen = AppMode != AppMode.None;
                AppMode = AppMode.None;
                // When an expander was active, AppMode is already None, so every open expander
                // fails its mode test and is closed through its setter. Each close then locks the
                // model layers. When none was active, the closing branch sees None and locks the
                // layers directly.
                SetAppMode(AppMode, wasExpanderOpen);
                if (!AppEnabled)
                {
                    LayerManager.ToggleLockModelLayers(doc, true);
                    return;
                }
                // The pipeline receives the None mode set above.
                ModelBuilderPipelines.ReloadAppPipeline(doc, AppMode);
                // First throws when the reload leaves no studies, and that lands in the catch as a
                // message box.
                ActiveStudy = CoreModel.Studies.First();
                // Setting the name after ActiveStudy resolves the same study again by name.
                ActiveStudyAreaName = ActiveStudy.Name;
                StudyAreasNames = CoreModel.Studies.Select(s => s.Name).ToList();
                LayerManager.ToggleLayerStateBasedOnAppMode(doc, AppMode);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Only the folder is chosen; the file name is the document name plus
        /// "_ProjectReport.xlsx". Cancelling the dialog keeps the existing path.
        /// </summary>
        private void SetExcelPath_Exec(object obj)
        {
            try
            {
                using (var fbd = new System.Windows.Forms.FolderBrowserDialog())
                {
                    fbd.Description = "Set export location";
                    fbd.ShowNewFolderButton = false;

                    if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        var docName = RhinoDoc.ActiveDoc.Name;
                        docName = docName == null || docName == "" ? "Untitled" : docName;
                        ExcelPath = Path.Combine(fbd.SelectedPath, docName + "_ProjectReport.xlsx");
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Refuses to write when the target folder does not exist, so the path from the constructor
        /// or the folder picker must name an existing directory. The report combines the
        /// project-wide metrics with every study, writes the workbook, then opens the folder in
        /// Explorer.
        /// </summary>
        private void ExportExcel_Exec(object obj)
        {
            try
            {
                if (!Path.Exists(Path.GetDirectoryName(ExcelPath)))
                {
                    throw new Exception("Excel path - " + ExcelPath + " is invalid. Please select a valid export location.");
                }
                var projectReport = new ProjectReport(ExcelPath, CoreModel.ProjectWideStudy().Metrics, CoreModel.Studies);
                projectReport.WriteExcelFile();

                var folder = Path.GetDirectoryName(ExcelPath);
                // ArgumentList passes the folder as a single argument, so spaces in the path need
                // no quoting.
                if (folder != null) { Process.Start(new ProcessStartInfo("explorer.exe") { ArgumentList = { folder } }); }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Applies SelectedLandUse to the selected parcels, identified by their Rhino object Ids,
        /// then refreshes the charts.
        /// </summary>
        private void ChangeParcelUse_Exec(object o)
        {
            try
            {
                var doc = RhinoDoc.ActiveDoc;
                // Called for its effect of making sure the parcels layer exists before the
                // pipeline runs.
                LayerHelpers.CreateOrGetLayerIndex(doc, "QuaveNex::Parcels");
                // Only Breps and surfaces are passed on; other selected objects are ignored, and
                // an empty result shows the land-use instruction text.
                var rObjects = RhinoDoc.ActiveDoc.Objects.GetSelectedObjects(false, false)
                .Where((obj) => obj.ObjectType == ObjectType.Brep || obj.ObjectType == ObjectType.Surface).ToList();

                if (rObjects.Count == 0) { throw (new Exception(UIMessages.ChangeLandUseInstruction)); }

                var guids = rObjects.Select(s => s.Id).ToList();

                ModelBuilderPipelines.ChangeParcelUsePipeline(
                              doc,
                              guids,
                              SelectedLandUse,
                              AppMode);
                RefreshActiveStudyAndMetrics();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Builds one column series per land use found in the study's parcel metrics, replacing the
        /// whole collection so the bound chart receives a new instance.
        /// </summary>
        private void UpdateLandUseGraphData(StudyAreaMetrics metrics)
        {
            var parcelMetricsGroupedByLandUse = metrics.ParcelMetrics.GroupBy(p => p.Use);
            ParcelSeriesCollection = new SeriesCollection();

            foreach (var metricGroup in parcelMetricsGroupedByLandUse)
            {
                // The toggle picks built-up area or land area, and sums are rounded to whole
                // units, e.g. parcel areas 120.4 and 80.3 give 201.
                var sum = BuiltOrLandArea
                    ? Math.Round(metricGroup.Sum(p => p.BUA))
                    : Math.Round(metricGroup.Sum(p => p.Area));
                var use = metricGroup.First().Use;
                ParcelSeriesCollection.Add(new ColumnSeries
                {
                    Title = metricGroup.First().Use.ToString(),
                    Values = new ChartValues<double> { sum },
                    Fill = new SolidColorBrush(AppColours.LandUseColours[use].ToWindowsMediaColor()),
                    Height = 40
                });
            }

            // Height grows by 12 per land-use group over a base of 50, so three uses give 86.
            GraphHeight = (parcelMetricsGroupedByLandUse.Count() * 12) + 50;
        }

        /// <summary>
        /// Builds one pie slice per road width, summing the running length of the transit metrics
        /// in that width.
        /// </summary>
        private void UpdateRoadLengthGraphData(StudyAreaMetrics metrics)
        {
            // Widths are grouped after rounding to one decimal, so 2.96 and 3.04 share one slice
            // titled "Width (3m)".
            var metricsGroupedByWidth = metrics.TransitMetrics.GroupBy(p => Math.Round(p.RoadWidth, 1));
            RoadLengthSeries = new SeriesCollection();
            // The colour dictionary is looked up below with the same rounded width used as the
            // group key.
            var colorDict = CoreModel.GetRoadColorsByWidth();

            foreach (var widthGroup in metricsGroupedByWidth)
            {
                var sum = Math.Round(widthGroup.Sum(p => p.RunningLength));
                var stringTitle = "Width (" + Math.Round(widthGroup.First().RoadWidth, 1).ToString() + "m)";
                var series = new PieSeries
                {
                    Title = stringTitle,
                    Values = new ChartValues<double> { sum },
                };
                // A width missing from the dictionary leaves colorToSet at default(Color), so Fill
                // stays unset and the chart uses its own default colour.
                colorDict.TryGetValue(widthGroup.Key, out Color colorToSet);
                if (colorToSet != default(Color))
                {
                    series.Fill = new SolidColorBrush(colorToSet.ToWindowsMediaColor());
                }
                RoadLengthSeries.Add(series);
            }
        }

        /// <summary>
        /// Uses the same grouping, titles and colouring as the length chart, but each slice sums
        /// road Area, so the two pies line up by width.
        /// </summary>
        private void UpdateRoadAreaGraphData(StudyAreaMetrics metrics)
        {
            var metricsGroupedByWidth = metrics.TransitMetrics.GroupBy(p => Math.Round(p.RoadWidth, 1));
            RoadAreaSeries = new SeriesCollection();
            var colorDict = CoreModel.GetRoadColorsByWidth();

            foreach (var widthGroup in metricsGroupedByWidth)
            {
                var sum = Math.Round(widthGroup.Sum(p => p.Area));
                var stringTitle = "Width (" + Math.Round(widthGroup.First().RoadWidth, 1).ToString() + "m)";
                var series = new PieSeries
                {
                    Title = stringTitle,
                    Values = new ChartValues<double> { sum },
                };
                colorDict.TryGetValue(widthGroup.Key, out Color colorToSet);
                if (colorToSet != default(Color))
                {
                    series.Fill = new SolidColorBrush(colorToSet.ToWindowsMediaColor());
                }
                RoadAreaSeries.Add(series);
            }
        }

        /// <summary>
        /// Needs at least one selected object: First throws on an empty selection, and the catch
        /// shows that message instead of the pop-up.
        /// </summary>
        private void Test_Exec(object obj)
        {
            try
            {
                var document = RhinoDoc.ActiveDoc;
                var ctrlMarkPoint3d = document.Objects.GetSelectedObjects(false, false).First().Geometry.GetBoundingBox(false).Center;

                Point originInScreen = document.Views.ActiveView.ActiveViewport.ClientToScreen(new Point2d(0, 0));
                Point2d controlMarkPositionOnClient = document.Views.ActiveView.ActiveViewport.WorldToClient(ctrlMarkPoint3d) + new Point2d(originInScreen.X, originInScreen.Y);


                TestPopUp testPopUp = new TestPopUp();
                // ShowDialog blocks until the pop-up is closed.
                testPopUp.ShowDialog();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Checks in turn for exactly one selected curve, a closed curve, a name other than the
        /// placeholder or empty text, degree 1 and no other study with that name. A study's Id is
        /// the Rhino Id of its boundary curve, so rerunning with the same curve and name passes the
        /// name check and reaches the pipeline again.
        /// </summary>
        private void AddStudyArea_Exec(object o)
        {
            try
            {
                var activeDocumentRhinoObjects = RhinoDoc.ActiveDoc.Objects.GetSelectedObjects(false, false).ToList();
                if (activeDocumentRhinoObjects.Count != 1 || activeDocumentRhinoObjects[0].ObjectType != ObjectType.Curve)
                {
                    throw new System.Exception(UIMessages.AddStudyInstruction);
                }
                var rhinoObj = activeDocumentRhinoObjects[0];
                var rhinoCrv = rhinoObj.Geometry as Rhino.Geometry.Curve;
                if (!rhinoCrv.IsClosed) { throw new System.Exception("Error. Please select closed curve instead"); }

                if (ActiveStudyAreaName == _defaultStudyAreaNameTextBox || ActiveStudyAreaName == string.Empty)
                {
                    throw new System.Exception("Error. Please enter a study name");
                }

                // A degree above 1 means a curved boundary such as an arc or spline, which is
                // refused.
                if (rhinoCrv == null || rhinoCrv.Degree > 1) { throw new System.Exception("Select closed polylines only."); }

                var matchedStudy = CoreModel.Studies.Find(s => s.Name == ActiveStudyAreaName);
                // A name clash is allowed only when the existing study was built from this same
                // curve.
                if (matchedStudy != null && matchedStudy.Id != rhinoObj.Id) { throw new System.Exception("Another study named \"" + ActiveStudyAreaName + "\" already exists."); }

                var bhomCrv = rhinoCrv.ToBHoM2DegreeCrv();
                ModelBuilderPipelines.AddStudyAreaPipeline(
                    RhinoDoc.ActiveDoc,
                    new StudyData(bhomCrv, rhinoObj.Id, ActiveStudyAreaName).ObjectToList(),
                    AppMode
                    );

                // The new study is found by the curve's Id, which it shares, and the refresh that
                // follows re-reads it from CoreModel.
                ActiveStudy = CoreModel.Studies.FirstOrDefault(s => rhinoObj.Id == s.Id);
                RefreshActiveStudyAndMetrics();
                // The refresh already rebuilds this list; it is assigned again here after the
                // refresh.
                StudyAreasNames = CoreModel.Studies.Select(s => s.Name).ToList();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Only curves, meshes, Breps and extrusions reach the validator, which reads them
        /// according to BuildingSelectorMode. A partial rejection shows the validator's message but
        /// still processes the valid objects; the command stops only when none are valid.
        /// </summary>
        private void UpdateBuilding_Exec(object obj)
        {
            try
            {
                var doc = RhinoDoc.ActiveDoc;

                var allowedTypes = new List<ObjectType>
                {
                    ObjectType.Curve,
                    ObjectType.Mesh,
                    ObjectType.Brep,
                    ObjectType.Extrusion
                };

                var activeDocumentRhinoObjects = doc.Objects.GetSelectedObjects(false, false)
                    .Where(b => allowedTypes.Contains(b.ObjectType)).ToList();


                var validationResult = new BuildingInputValidator(BuildingSelectorMode).ValidateInput(activeDocumentRhinoObjects);
                if (validationResult.Result != UI.InputValidation.Results.ValidationResult.All_Valid) { MessageBox.Show(validationResult.Message); }
                if (validationResult.ValidObjects.Count == 0) { return; }

                // ToList captures the building data from each accepted object, with the current
                // floor count and floor height, before those objects are deleted below.
                var rhinoBuildingDatas = validationResult.ValidObjects.Select(
                    o => RhinoBuildingData.FromRhinoObject(o, ActiveBuildingFloorCount, ActiveBuildingFloorHeight)).ToList();

                // Only the objects the validator accepted are removed; rejected ones stay in the
                // document.
                DocObjectHelpers.DeleteRhinoObjectsIfPresent(doc, validationResult.ValidObjects.Select(r => r.Id));

                // The buildings are handed on only after their source objects have been removed
                // from the document.
                Actions.RhinoEventHandler.UpdateSelectedBuildingsPosition(rhinoBuildingDatas);

                RefreshActiveStudyAndMetrics();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        #endregion CommandMethods

        #region Private methods

        /// <summary>
        /// Opening an expander makes its mode current and closes any other open expander through
        /// its property. Each close re-enters this method with expanderOpen false and leaves
        /// AppMode alone, because the closed expander does not match it. Closing the active
        /// expander sets None and locks the model layers; closing an inactive one changes nothing.
        /// Example: opening Roads while Land use is open sets Transit, closes Land use without
        /// altering Transit, then applies the Transit layer state and redraws.
        /// </summary>
        private void SetAppMode(AppMode changedExpander, bool expanderOpen)
        {
            if (!expanderOpen)
            {
                if (AppMode == changedExpander) { AppMode = AppMode.None; }
                if (AppMode == AppMode.None) { LayerManager.ToggleLockModelLayers(RhinoDoc.ActiveDoc, true); }
                return;
            }

            if (expanderOpen) { AppMode = changedExpander; }

            if (AppMode != AppMode.Transit)
            {
                if (RoadExpanderOpen) { RoadExpanderOpen = false; }
            }

            if (AppMode != AppMode.LandUse)
            {
                if (LanduseExpanderOpen) { LanduseExpanderOpen = false; }
            }

            if (AppMode != AppMode.Building)
            {
                if (BuildingsExpanderOpen) { BuildingsExpanderOpen = false; }
            }

            if (AppMode != AppMode.StudyArea)
            {
                if (StudyAreaExpanderOpen) { StudyAreaExpanderOpen = false; }
            }

            if (AppMode != AppMode.Export)
            {
                if (ExportsExpanderOpen) { ExportsExpanderOpen = false; }
            }

            // The layer state for the opened expander's mode is applied only after the other
            // expanders have been closed.
            if (expanderOpen)
            {
                LayerManager.ToggleLayerStateBasedOnAppMode(RhinoDoc.ActiveDoc, changedExpander);
            }
            RhinoDoc.ActiveDoc.Views.Redraw();
        }

        /// <summary>
        /// Falls back to the Default colour for a land use with no entry in LandUseColours.
        /// </summary>
        private void UpdateSelectedLanduseColour(Landuse use)
        {
            if (AppColours.LandUseColours.TryGetValue(use, out System.Drawing.Color color))
            {
                SelectedLandUseColour = new SolidColorBrush(color.ToWindowsMediaColor());
            }
            else
            {
                SelectedLandUseColour = new SolidColorBrush(AppColours.LandUseColours[Landuse.Default].ToWindowsMediaColor());
            }
        }

        /// <summary>
        /// Any unusable curve rejects the whole selection with the road instruction message: no
        /// curve geometry, a failed conversion or a self-intersection. In that case nothing changes
        /// layer or reaches the pipeline.
        /// </summary>
        private void AddOrUpdateRoads_Exec(object obj)
        {
            try
            {
                var doc = RhinoDoc.ActiveDoc;
                var roadLayerIndex = LayerHelpers.CreateOrGetLayerIndex(doc, "QuaveNex::Roads::CL", LayerConstants.RoadColour);
                var activeDocumentRhinoObjects = RhinoDoc.ActiveDoc.Objects.GetSelectedObjects(false, false)
                    .Where(m => m.ObjectType == ObjectType.Curve).ToList();

                if (activeDocumentRhinoObjects.Count == 0) { throw (new System.Exception(UIMessages.RoadInstruction)); }

                var layerIndex = RhinoObjAttributeConstants.RoadGeometryAttributes.LayerIndex;

                var transits = new List<TransitData>();
                foreach (var rObj in activeDocumentRhinoObjects)
                {
                    var crv = rObj.Geometry as Rhino.Geometry.Curve;
                    if (crv == null) { throw (new System.Exception(UIMessages.RoadInstruction)); }

                    var bhomCrv = crv.ToBHoM2DegreeCrv();
                    if (bhomCrv == null || bhomCrv.IIsSelfIntersecting()) { throw (new System.Exception(UIMessages.RoadInstruction)); }

                    // Every road in the batch takes RoadWidth as it stands when the command runs.
                    transits.Add(new TransitData(bhomCrv, rObj.Id, RoadWidth));
                }

                if (!transits.Any()) { return; }
                // The curves move to the road layer only once the whole batch has passed.
                activeDocumentRhinoObjects.ForEach(rObj => LayerHelpers.ChangeLayer(rObj, roadLayerIndex));
                ModelBuilderPipelines.AddOrUpdateRoadPipeline(doc, transits, AppMode);
                RefreshActiveStudyAndMetrics();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Rebuilds all three chart collections from the study's metrics. A null study leaves the
        /// current charts, and a failure is shown in a message box rather than propagating to the
        /// property setter that called it.
        /// </summary>
        private void UpdateDisplayedStudyAreaData(StudyArea study)
        {
            try
            {
                if (study == null) { return; }
                UpdateLandUseGraphData(study.Metrics);
                UpdateRoadLengthGraphData(study.Metrics);
                UpdateRoadAreaGraphData(study.Metrics);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        #endregion Private methods

        #region Viewmodel methods

        /// <summary>
        /// Called after pipelines change CoreModel. The active study is re-fetched by Id so the
        /// view holds the current instance. If it is gone, or none was active, the first study is
        /// used; when no non-null study exists, the previous one is kept. Reading ActiveStudy.Name
        /// then needs some study to be active.
        /// </summary>
        public void RefreshActiveStudyAndMetrics()
        {
            StudyAreasNames = CoreModel.Studies.Select(s => s.Name).ToList();
            if (_activeStudy != null && CoreModel.TryGetStudyArea(_activeStudy.Id, out StudyArea study)) { ActiveStudy = study; }
            else if (CoreModel.Studies.Exists(s => s != null)) { ActiveStudy = CoreModel.Studies[0]; }

            ActiveStudyAreaName = ActiveStudy.Name;
            // This explicit redraw covers the case where ActiveStudy was not reassigned, so its
            // setter did not rebuild the charts.
            UpdateDisplayedStudyAreaData(ActiveStudy);
        }

        #endregion Viewmodel methods

        #region Instruction Messages

        /// <summary>
        /// Instruction texts are copied from UIMessages once, when the type is first used, and
        /// exposed for binding in the panel.
        /// </summary>
        public static string RoadInstruction { get; set; } = UIMessages.RoadInstruction;
        public static string ChangeLandUseInstruction { get; set; } = UIMessages.ChangeLandUseInstruction;
        public static string AddDividerInstruction { get; set; } = UIMessages.AddDividerInstruction;
        public static string AddBuildingInstruction { get; set; } = UIMessages.AddBuildingInstruction;
        public static string AddStudyInstruction { get; set; } = UIMessages.AddStudyInstruction;
        public static string SetExcelPathInstruction { get; set; } = UIMessages.SetExcelPathInstruction;
        public static string ExportExcelInstruction { get; set; } = UIMessages.ExportExcelInstruction;

        #endregion Instruction Messages

        /// <summary>
        /// Height is floor count times floor height, rounded to two decimals by the
        /// ActiveBuildingHeight setter, e.g. 5 floors of 3.15 give 15.75.
        /// </summary>
        private void UpdateBuildingHeight(double floorCount, double floorHeight)
        {
            ActiveBuildingHeight = floorCount * floorHeight;
        }
    }
}
