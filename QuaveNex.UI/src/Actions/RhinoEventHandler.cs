/*
 * Connects Rhino document events to the plug-in's core model. The add, delete, replace and
 * undelete handlers only queue objects. On each Rhino idle tick, ProcessEventPipeline filters the
 * queues, sends them by ViewModel.AppMode to ModelBuilderPipelines, refreshes study metrics and
 * then empties every queue. EventLock is shared state: each processing step checks it, sets it
 * while editing the document and clears it before leaving. Selection events are handled at once
 * instead, showing a popup for the matching roads, parcels or buildings at their position on
 * screen.
 */
using QuaveNex.Core.Models;
using QuaveNex.Core.Pipeline.CreationData;
using QuaveNex.UI.Actions;
using QuaveNex.UI.Constants;
using QuaveNex.UI.CoreModelInterface;
using QuaveNex.UI.Extensions;
using QuaveNex.UI.Helpers;
using QuaveNex.UI.InputValidation.Results;
using QuaveNex.UI.InputValidation.Validators;
using QuaveNex.UI.Models;
using QuaveNex.UI.RhinoBHoMInterop;
using BH.Engine.Geometry;
using BH.oM.Geometry;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Controls;
using AppMode = QuaveNex.UI.Constants.Enums.AppMode;
using BuildingSelectorMode = QuaveNex.UI.Constants.Enums.BuildingSelectorMode;

namespace QuaveNex.UI.Actions
{
    public static class RhinoEventHandler
    {
        /// <summary>
        /// Public flag. While it is true, ProcessEventPipeline leaves the queues untouched and each
        /// Run method returns at once. The Run methods and the building helpers set it only for as
        /// long as they edit the document.
        /// </summary>
        public static bool EventLock = false;


        /// <summary>
        /// Supplies AppEnabled, AppMode and RefreshActiveStudyAndMetrics to every handler here.
        /// </summary>
        public static MainViewModel ViewModel;


        private static bool _isReplacement = false;
        /// <summary>
        /// These queues only collect objects from Rhino document events; all processing happens
        /// later in ProcessEventPipeline on the idle event.
        /// </summary>
        private static List<RhinoObject> _objectsForReplace = new List<RhinoObject>(); // on-polyline-change
        private static List<RhinoObject> _objectsForAddition = new List<RhinoObject>(); // on object add
        private static List<RhinoObject> _objectsForRemoval = new List<RhinoObject>(); // on object remove
        private static List<RhinoObject> _objectsForUndelete = new List<RhinoObject>(); // on object undelete
        /// <summary>
        /// Single popup reference. Every selection or deselection event closes it, and a new window
        /// replaces it on each selection.
        /// </summary>
        private static TestPopUp _popUp = new TestPopUp();

        /// <summary>
        /// Subscribes to Rhino events once per process. The handlers are anonymous and never
        /// unsubscribed, and ViewModel must be assigned before the first idle tick because
        /// ProcessEventPipeline reads it at once.
        /// </summary>
        static RhinoEventHandler()
        {
            RhinoApp.Idle += new EventHandler(ProcessEventPipeline);
            RhinoDoc.ReplaceRhinoObject += (sender, args) => { QueueObjectForReplacement(args); }; // on object change 
            RhinoDoc.AddRhinoObject += (sender, args) => { QueueObjectForAddition(args); }; // add object to queued objects
            RhinoDoc.DeleteRhinoObject += (sender, args) => { QueueObjectForRemoval(args); }; // queue object to remove from active study
            RhinoDoc.UndeleteRhinoObject += (sender, args) => { QueueObjectForUndelete(args); }; // queue undeleted object
            // Selection handlers are not queued; they run inside the Rhino event itself.
            RhinoDoc.SelectObjects += (sender, args) => { OnRhinoDocObjectSelection(args); };
            RhinoDoc.DeselectObjects += (sender, args) => { OnRhinoDocObjectDeSelection(args); };
            RhinoDoc.DeselectAllObjects += (sender, args) => { OnAllRhinoDocObjectDeSelection(args); };
        }

        /// <summary>
        /// The queue methods only append, so an object that raises the same event twice before a
        /// tick is queued twice.
        /// </summary>
        private static void QueueObjectForUndelete(RhinoObjectEventArgs args)
        {
            _objectsForUndelete.Add(args.TheObject);
        }

        private static void QueueObjectForRemoval(RhinoObjectEventArgs args)
        {
            _objectsForRemoval.Add(args.TheObject);
        }

        private static void QueueObjectForAddition(RhinoObjectEventArgs args)
        {
            _objectsForAddition.Add(args.TheObject);
        }

        private static void QueueObjectForReplacement(RhinoReplaceObjectEventArgs args)
        {
            // The new instance is queued, and ProcessEventPipeline matches it by id against the
            // add and delete queues.
            _objectsForReplace.Add(args.NewRhinoObject);
        }

        private static void ProcessEventPipeline(object sender, EventArgs e)
        {
            // While the app is off or locked, the queues are not cleared. Events keep collecting
            // and are all handled on the first idle tick after the app is enabled and the lock
            // released.
            if (!ViewModel.AppEnabled || EventLock) return;

            // A moved or edited object can also raise add and delete events in the same tick;
            // dropping anything queued for replacement keeps it from also being handled as a new
            // or removed object. The delete event carries the old instance, so objects are matched
            // by id.
            _objectsForAddition = _objectsForAddition.Where(obj => !_objectsForReplace.Any(r => r.Id == obj.Id)).ToList();
            _objectsForRemoval = _objectsForRemoval.Where(obj => !_objectsForReplace.Any(r => r.Id == obj.Id)).ToList();

            // Replacements run first, then removals, additions and undeletes. Each Run method
            // checks EventLock again and returns if it is held.
            if (_objectsForReplace.Count > 0)
            {
                RunReplacementOperations(_objectsForReplace);
            }
            if (_objectsForRemoval.Count > 0)
            {
                RunObjectRemovalOperations(_objectsForRemoval);
            }
            if (_objectsForAddition.Count > 0)
            {
                RunObjectAddOperations(_objectsForAddition);
            }
            if (_objectsForUndelete.Count > 0)
            {
                RunCoreModelUndeleteOperations(_objectsForUndelete);
            }

            // The queues are cleared whether or not each Run method did any work, so objects
            // skipped in this tick are not retried. Objects queued by the pipelines' own document
            // edits during this tick are dropped here too.
            ResetEventQueueAndObjects();
        }

        /// <summary>
        /// Empties the four queue lists in place, including the new lists that the filtering in
        /// ProcessEventPipeline assigned.
        /// </summary>
        public static void ResetEventQueueAndObjects()
        {
            _objectsForReplace.Clear();
            _objectsForAddition.Clear();
            _objectsForRemoval.Clear();
            _objectsForUndelete.Clear();
        }

        /// <summary>
        /// Any deselection closes the popup; only the next selection event opens a new one.
        /// </summary>
        private static void OnAllRhinoDocObjectDeSelection(RhinoDeselectAllObjectsEventArgs args)
        {
            _popUp.Close();
        }

        private static void OnRhinoDocObjectDeSelection(RhinoObjectSelectionEventArgs args)
        {
            _popUp.Close();
        }

        /// <summary>
        /// Undeleted objects on layers whose full path contains "QuaveNex" are deleted again,
        /// which keeps plug-in layers from regaining objects through undo. Objects on missing or
        /// deleted layers are left alone.
        /// </summary>
        private static void RunCoreModelUndeleteOperations(List<RhinoObject> objectsForUndelete)
        {
            // EventLock is cleared on each exit path, including the catch, which shows the
            // exception message in a message box.
            try
            {
                if (EventLock) return;
                EventLock = true;
                var doc = RhinoDoc.ActiveDoc;
                // Each object's layer is looked up by index. The filters run in order, so the
                // IsDeleted and FullPath checks only reach layers that were found.
                var idsForDeletion = objectsForUndelete
                    .Where(o => doc.Layers.FindIndex(o.Attributes.LayerIndex) != null)
                    .Where(o => !doc.Layers.FindIndex(o.Attributes.LayerIndex).IsDeleted)
                    .Where(o => doc.Layers[o.Attributes.LayerIndex].FullPath.Contains("QuaveNex"))
                    .Select(o => o.Id)
                    .ToList();

                if (objectsForUndelete.Count == 0)
                {
                    EventLock = false;
                    return;
                }

                // Delete created Rhino Objcets
                doc.Objects.Delete(idsForDeletion, true);

                // Redraws so that the removed objects disappear from the views at once.
                doc.Views.Redraw();
                EventLock = false;
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
                EventLock = false;
            }
        }

        /// <summary>
        /// Each return path and the catch clear EventLock. An exception is shown in a message box,
        /// and the rest of this batch is abandoned.
        /// </summary>
        private static void RunReplacementOperations(List<RhinoObject> replacedObjects)
        {
            try
            {
                if (EventLock) return;
                EventLock = true;
                var doc = RhinoDoc.ActiveDoc;

                // AppMode.None does nothing. Each of the four handled modes converts the replaced
                // objects to its own data and skips its pipeline when the conversion yields
                // nothing.
                if (replacedObjects.Count == 0 || ViewModel.AppMode == AppMode.None)
                {
                    EventLock = false;
                    return;
                }

                if (ViewModel.AppMode == AppMode.Building)
                {
                    var rhinoObjectData = RhinoBuildingData
                        .FromExisting(replacedObjects)
                        .ToList();

                    if (rhinoObjectData.Count == 0)
                    {
                        EventLock = false;
                        return;
                    }

                    // Buildings are rebuilt by a delete followed by an add. That call sets and
                    // clears EventLock itself, so the lock is already released when the refresh
                    // runs.
                    UpdateSelectedBuildingsPosition(rhinoObjectData);
                    ViewModel.RefreshActiveStudyAndMetrics();
                }
                else if (ViewModel.AppMode == AppMode.Transit)
                {
                    // Road edits go through the same add-or-update pipeline that new roads use.
                    var roadData = RhinoRoadData.ToCoreModelCreationData(RhinoRoadData.FromExisting(replacedObjects).ToList()).ToList();

                    if (roadData.Count == 0)
                    {
                        EventLock = false;
                        return;
                    }
                    ModelBuilderPipelines.AddOrUpdateRoadPipeline(doc, roadData, ViewModel.AppMode);
                    ViewModel.RefreshActiveStudyAndMetrics();
                }
                else if (ViewModel.AppMode == AppMode.LandUse)
                {
                    var replacementData = RhinoDividerData.ToCoreModelData(RhinoDividerData.Create(replacedObjects)).ToList();

                    if (replacementData.Count == 0)
                    {
                        EventLock = false;
                        return;
                    }
                    ModelBuilderPipelines.AddOrUpdateParcelDividerPipeline(RhinoDoc.ActiveDoc, replacementData, ViewModel.AppMode);
                    ViewModel.RefreshActiveStudyAndMetrics();
                }
                else if (ViewModel.AppMode == AppMode.StudyArea)
                {
                    var studyData = RhinoStudyData.ToCoreModelData(RhinoStudyData.FromExisting(replacedObjects)).ToList();

                    if (studyData.Count == 0)
                    {
                        EventLock = false;
                        return;
                    }
                    // Study areas have an update-only pipeline; new study objects are not handled
                    // by the add path at all.
                    ModelBuilderPipelines.UpdateStudyAreas(RhinoDoc.ActiveDoc, studyData, ViewModel.AppMode);
                    ViewModel.RefreshActiveStudyAndMetrics();
                }

                EventLock = false;
            }
            catch (Exception e)
            {
                EventLock = false;
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// For all rhino buildings that correspond to buildings in core model, update their position
        /// </summary>
        /// <param name="rhinoCreationData">useful rhino data</param>
        public static void UpdateSelectedBuildingsPosition(List<RhinoBuildingData> rhinoCreationData)
        {
            // get updated core data models for each corresponding rhino item
            var updatedCoreData = rhinoCreationData
                .Select(x => x.ToCoreModelData())
                .ToList();

            var rhinoObjIds = rhinoCreationData.Select(x => x.ID).ToList();

            // The lock is set and cleared here with no try/catch of its own. If either pipeline
            // throws, the lock stays set until a caller clears it, as RunReplacementOperations
            // does in its catch.
            EventLock = true;
            var doc = RhinoDoc.ActiveDoc;

            // remove outdated buildings
            ModelBuilderPipelines.DeleteBuildingPipeline(doc, updatedCoreData, ViewModel.AppMode);

            // create updated buildings
            ModelBuilderPipelines.AddOrUpdateBuildingPipeline(doc, updatedCoreData, ViewModel.AppMode);

            EventLock = false;
        }

        private static void RunObjectAddOperations(List<RhinoObject> newObjects)
        {
            try
            {
                if (EventLock) return;
                EventLock = true;

                var doc = RhinoDoc.ActiveDoc;

                if (newObjects.Count == 0)
                {
                    EventLock = false;
                    return;
                }

                // Only Transit and LandUse react to new objects. In other modes, additions are
                // ignored and discarded when the tick clears the queues.
                if (ViewModel.AppMode == AppMode.Transit)
                {
                    // Validation narrows the new objects to those the mode accepts, before
                    // conversion. Either an empty validation result or an empty conversion result
                    // ends the branch.
                    var validationResult = new TransitInputValidator().ValidateInput(newObjects);
                    if (validationResult.ValidObjects.Count == 0)
                    {
                        EventLock = false;
                        return;
                    }

                    var roadData = RhinoRoadData.ToCoreModelCreationData(RhinoRoadData.FromExisting(validationResult.ValidObjects).ToList()).ToList();
                    if (roadData.Count == 0)
                    {
                        EventLock = false;
                        return;
                    }

                    ModelBuilderPipelines.AddOrUpdateRoadPipeline(doc, roadData, ViewModel.AppMode);
                    ViewModel.RefreshActiveStudyAndMetrics();
                }
                else if (ViewModel.AppMode == AppMode.LandUse)
                {
                    // Same two-stage filter as roads, using the divider validator and
                    // RhinoDividerData.
                    var validationResult = new DividerInputValidator().ValidateInput(newObjects);
                    if (validationResult.ValidObjects.Count == 0)
                    {
                        EventLock = false;
                        return;
                    }

                    var dividerData = RhinoDividerData.ToCoreModelData(RhinoDividerData.Create(validationResult.ValidObjects)).ToList();
                    if (dividerData.Count == 0)
                    {
                        EventLock = false;
                        return;
                    }

                    ModelBuilderPipelines.AddOrUpdateParcelDividerPipeline(RhinoDoc.ActiveDoc, dividerData, ViewModel.AppMode);
                    ViewModel.RefreshActiveStudyAndMetrics();
                }
                EventLock = false;
            }
            catch (Exception e)
            {
                EventLock = false;
                MessageBox.Show(e.Message);
            }
        }

        public static void RunObjectRemovalOperations(List<RhinoObject> removedObjects)
        {
            try
            {
                // The removed object ids are taken before the lock check and used for the study
                // area and parcel divider deletions.
                var removedIds = removedObjects.Select(obj => obj.Id).ToList();
                if (EventLock || removedObjects.Count == 0) return;

                var doc = RhinoDoc.ActiveDoc;
                // The method returns before taking the lock when it is already held or nothing was
                // removed.
                EventLock = true;

                if (ViewModel.AppMode == AppMode.Transit)
                {
                    var transitValidationResult = new TransitInputValidator().ValidateInput(removedObjects);
                    var transitCreationData = RhinoRoadData.FromExisting(transitValidationResult.ValidObjects).Select(x => x.ToCoreModelCreationData()).ToList();

                    // Transit and Building act unless the result is All_Invalid or No_Input. Only
                    // the valid objects are converted for the pipeline.
                    if (transitValidationResult.Result != ValidationResult.All_Invalid && transitValidationResult.Result != ValidationResult.No_Input)
                    {
                        ModelBuilderPipelines.RemoveRoadPipeline(transitCreationData, doc, ViewModel.AppMode);
                        ViewModel.RefreshActiveStudyAndMetrics();
                    }
                }

                if (ViewModel.AppMode == AppMode.Building)
                {
                    var buildingValidationResult = new BuildingInputValidator(BuildingSelectorMode.Mass).ValidateInput(removedObjects);

                    if (buildingValidationResult.Result != ValidationResult.All_Invalid && buildingValidationResult.Result != ValidationResult.No_Input)
                    {
                        // Conversions that return null are dropped before the delete pipeline
                        // runs.
                        var deletedBuildingData = RhinoBuildingData.FromExisting(buildingValidationResult.ValidObjects).Select(x => x.ToCoreModelData()).Where(x => x != null).ToList();
                        ModelBuilderPipelines.DeleteBuildingPipeline(doc, deletedBuildingData, ViewModel.AppMode);
                        ViewModel.RefreshActiveStudyAndMetrics();
                    }
                }

                if (ViewModel.AppMode == AppMode.StudyArea)
                {
                    // Validation here only decides whether to act. The delete then receives every
                    // removed id, not just the valid ones.
                    var validationResult = new StudyInputValidator().ValidateInput(removedObjects);
                    if (validationResult.ValidObjects.Count == 0)
                    {
                        EventLock = false;
                        return;
                    }

                    ModelBuilderPipelines.DeleteStudyAreaPipeline(doc, removedIds, ViewModel.AppMode);
                    ViewModel.RefreshActiveStudyAndMetrics();
                }

                if (ViewModel.AppMode == AppMode.LandUse)
                {
                    // Land use removals skip validation and pass every removed id.
                    ModelBuilderPipelines.DeleteParcelDividers(doc, removedIds, ViewModel.AppMode);
                    ViewModel.RefreshActiveStudyAndMetrics();
                }

                EventLock = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                EventLock = false;
            }
        }

        /// <summary>
        /// Averages each object's bounding-box center with equal weight, using the fast,
        /// non-accurate box, so a small object counts as much as a large one. Boxes centred at
        /// (0,0,0) and (10,0,0) give (5,0,0).
        /// </summary>
        private static Point3d CalculateObjectsCenter(IEnumerable<RhinoObject> objs)
        {
            var boxCenters = objs
                .Select(obj => obj.Geometry.GetBoundingBox(false).Center)
                .ToList();

            return boxCenters.AveragePoint();
        }

        /// <summary>
        /// Maps a world point to desktop pixels for placing the popup. WorldToClient gives viewport
        /// client pixels, and the parent view's ClientToScreen offsets them by the window position.
        /// Casting truncates, so (412.8, 300.2) becomes (412, 300).
        /// </summary>
        private static System.Drawing.Point ToScreenPoint(Point3d modelPoint, RhinoViewport viewport)
        {
            Point2d clientPt = viewport.WorldToClient(modelPoint);     // model → client (device px, inverted Y)
            viewport.ClientToScreen(clientPt);         // flip Y to WinForms desktop coords
            Point2d screenPt = viewport.ParentView.ClientToScreen(clientPt);  // client → screen coords

            return new System.Drawing.Point((int)screenPt.X, (int)screenPt.Y);
        }

        private static void OnRhinoDocObjectSelection(RhinoObjectSelectionEventArgs args)
        {
            try
            {
                _popUp.Close();

                var doc = RhinoDoc.ActiveDoc;
                // Reads the document's whole current selection, not just the objects in this
                // event, so the popup covers everything selected.
                var selectedIds = doc.Objects.GetSelectedObjects(false, false).Select(obj => obj.Id).ToList();
                var coreModelIds = FindCoreModelObjs(selectedIds, ViewModel.AppMode);

                // The popup was already closed above, so a disabled app or an empty selection
                // simply leaves no popup open.
                if (!ViewModel.AppEnabled || selectedIds.Count == 0) return;

                // The anchor averages only objects that map to core model items in the current
                // mode, projected through the active viewport.
                var aveObjPt = ToScreenPoint(CalculateObjectsCenter(doc.Objects.Where(obj => coreModelIds.Contains(obj.Id))), doc.Views.ActiveView.ActiveViewport);

                _popUp = new TestPopUp();
                // In StudyArea and other modes, no branch below matches, so the popup is neither
                // configured nor shown.
                if (ViewModel.AppMode == AppMode.Transit)
                {
                    var resultingRoads = CoreModel.Roads
                        .Where(rd => coreModelIds.Contains(rd.CenterLineId))
                        .ToList();

                    if (resultingRoads.Count != 0)
                    {
                        PopUpViewModel.ConfigureRoadsInPopUp(_popUp, resultingRoads);
                        _popUp.Show();
                    }
                }
                else if (ViewModel.AppMode == AppMode.LandUse)
                {
                    var resultingParcels = CoreModel.Parcels
                        .Where(p => coreModelIds.Contains(p.Id))
                        .ToList();

                    if (resultingParcels.Count != 0)
                    {
                        PopUpViewModel.ConfigureLandUseInPopUp(_popUp, resultingParcels);
                        _popUp.Show();
                    }
                }
                else if (ViewModel.AppMode == AppMode.Building)
                {
                    var resultingBuildings = CoreModel.Buildings
                        .Where(bldg => coreModelIds.Contains(bldg.EnvelopeId))
                        .ToList();

                    if (resultingBuildings.Count != 0)
                    {
                        PopUpViewModel.ConfigureBuildingsInPopUp(_popUp, resultingBuildings);
                        _popUp.Show();
                    }
                }

                // WPF places windows in device-independent units, so the pixel point is divided by
                // the DPI scale. At 150% scaling, a screen point of (1500, 900) gives Left 1000
                // and Top 600. This runs whether or not the popup was shown.
                var dpiInformation = System.Windows.Media.VisualTreeHelper.GetDpi(_popUp);
                _popUp.Left = aveObjPt.X / dpiInformation.DpiScaleX;
                _popUp.Top = aveObjPt.Y / dpiInformation.DpiScaleY;

                // Gives the foreground back to Rhino's main window after the popup opens, so Rhino
                // keeps keyboard input.
                FocusRhinoWindow();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private static void FocusRhinoWindow()
        {
            SetForegroundWindow(RhinoApp.MainWindowHandle());
        }

        /// <summary>
        /// Win32 user32 call that brings the window with the given handle to the foreground.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Returns the selected ids that belong to the core model in the given mode. Roads match by
        /// CenterLineId, parcels and studies by Id, and buildings by EnvelopeId. Order follows the
        /// core collection, not the selection, and other modes give an empty list.
        /// </summary>
        private static List<Guid> FindCoreModelObjs(List<Guid> selectedIds, AppMode mode)
        {
            if (mode == AppMode.Transit)
            {
                return CoreModel.Roads
                    .Where(rd => selectedIds.Contains(rd.CenterLineId))
                    .Select(rd => rd.CenterLineId)
                    .ToList();
            }
            else if (mode == AppMode.LandUse)
            {
                return CoreModel.Parcels
                    .Where(p => selectedIds.Contains(p.Id))
                    .Select(p => p.Id)
                    .ToList();
            }
            else if (mode == AppMode.Building)
            {
                return CoreModel.Buildings
                    .Where(b => selectedIds.Contains(b.EnvelopeId))
                    .Select(b => b.EnvelopeId)
                    .ToList();
            }
            else if (mode == AppMode.StudyArea)
            {
                return CoreModel.Studies
                    .Where(st => selectedIds.Contains(st.Id))
                    .Select(b => b.Id)
                    .ToList();
            }
            else
            {
                return new List<Guid>();
            }
        }

        internal static void UpdateSelectedBuildings(List<RhinoObject> rhinoObjs, int floorCount, double floorToFloorHt)
        {
            var doc = RhinoDoc.ActiveDoc;
            var coreObjIds = new List<Guid>();

            var meshList = new List<(BH.oM.Geometry.Mesh, Guid, List<PlanarSurface>)>();
            foreach (var rhinoObj in rhinoObjs)
            {
                // The object's id is passed for both arguments, and only the found flag is kept.
                var isCoreModelObj = CoreModel.TryGetBuilding(rhinoObj.Id, rhinoObj.Id, out var _);
                var originRhinoObjId = Guid.Empty;

                Guid elementId = Guid.Empty;
                Rhino.Geometry.Mesh rhinoMesh = null;

                elementId = rhinoObj.Id;
                // Meshes are used as they are, Breps and extrusions are meshed, curves are
                // extruded below, and any other type is skipped.
                if (rhinoObj.ObjectType == ObjectType.Mesh)
                {
                    rhinoMesh = rhinoObj.Geometry as Rhino.Geometry.Mesh;
                }
                else if (rhinoObj.ObjectType == ObjectType.Brep)
                {
                    rhinoMesh = (rhinoObj.Geometry as Brep).ConvertToMesh();
                }
                else if (rhinoObj.ObjectType == ObjectType.Extrusion)
                {
                    rhinoMesh = (rhinoObj.Geometry as Rhino.Geometry.Extrusion).ConvertToMesh();
                }
                else if (rhinoObj.ObjectType == ObjectType.Curve)
                {
                    // A curve is treated as a footprint. It is extruded from WorldXY to floorCount
                    // × floorToFloorHt and capped, so 5 floors at 3.5 give 17.5. Its id moves to
                    // originRhinoObjId and elementId becomes empty.
                    originRhinoObjId = rhinoObj.Id;
                    elementId = Guid.Empty;
                    var extrusion = Rhino.Geometry.Extrusion.Create(rhinoObj.Geometry as Curve, Rhino.Geometry.Plane.WorldXY, floorCount * floorToFloorHt, true);
                    rhinoMesh = extrusion.ConvertToMesh();
                }
                else
                {
                    continue;
                }

                // Only geometry whose id is found as a core building is rescaled to the new floor
                // parameters. Its elementId, which is empty for a curve, is recorded.
                if (isCoreModelObj)
                {
                    coreObjIds.Add(elementId);
                    rhinoMesh = RescaleRhinoMeshForNewParameters(rhinoMesh, floorCount, floorToFloorHt);
                }

                // Slices the mesh at floorToFloorHt spacing and turns each contour into a BHoM
                // planar surface with no openings.
                var contours = rhinoMesh
                    .GetContours(floorToFloorHt)
                    .Select(c => c.ToBHoM())
                    .Select((c) => new PlanarSurface(c, new List<ICurve>()))
                    .ToList();

                var bhomMesh = rhinoMesh.ToBHoM();

                meshList.Add((bhomMesh, elementId, contours));
            }

            // Every input object is deleted, including those skipped above for unsupported types,
            // with EventLock held during the deletes.
            EventLock = true;
            rhinoObjs.ForEach(o => doc.Objects.Delete(o, true, true));
            EventLock = false;
        }

        private static Rhino.Geometry.Mesh RescaleRhinoMeshForNewParameters(Rhino.Geometry.Mesh rhinoMesh, int floorCount, double floorToFloorHt)
        {
            // The new height uses floorCount − 1 floor-to-floor steps, with at least one step. At
            // 3 m, 5 floors give 12, and 1 or 0 floors give 3.
            floorCount = floorCount <= 1 ? 1 : floorCount - 1;

            var bBox = rhinoMesh.GetBoundingBox(false);
            var currentHt = bBox.Max.Z - bBox.Min.Z;
            var newHt = floorToFloorHt * floorCount;
            // Scales only along Z about a plane through the box minimum with a Z normal, so the
            // base stays in place. A 24 m mesh with a 12 m target scales by 0.5. The input mesh is
            // transformed in place and returned.
            var trans = Rhino.Geometry.Transform.Scale(Rhino.Geometry.Plane.CreateFromNormal(bBox.Min, Vector3d.ZAxis), 1.0, 1.0, newHt / currentHt);

            rhinoMesh.Transform(trans);
            return rhinoMesh;
        }

        /// <summary>
        /// Builds a BHoM planar-surface footprint from a curve that converts to a closed polyline.
        /// It returns null for any other geometry, open polylines and non-polyline curves included.
        /// </summary>
        private static BH.oM.Geometry.PlanarSurface GetFootPrint(RhinoObject crv)
        {
            var boundaryCrv = crv.Geometry as Rhino.Geometry.Curve;
            BH.oM.Geometry.Polyline boundaryPoly = null;

            if ((boundaryCrv != null) && (boundaryCrv.TryGetPolyline(out var polyline)) && polyline.IsClosed)
            {
                boundaryPoly = polyline.ToBHoMPolyline();
            }
            else
            {
                return null;
            }

            // Orientation is made clockwise about Z: counter-clockwise outlines are flipped before
            // the surface is created with no inner boundaries.
            boundaryPoly = boundaryPoly.IsClockwise(BH.oM.Geometry.Vector.ZAxis) ? boundaryPoly : boundaryPoly.Flip();
            var discardResult = boundaryPoly.IsClockwise(BH.oM.Geometry.Vector.ZAxis);

            return BH.Engine.Geometry.Create.PlanarSurface(boundaryPoly, null);
        }
    }
}
