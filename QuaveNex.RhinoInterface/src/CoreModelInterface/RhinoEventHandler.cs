/*
 * Mirrors edits made in the Rhino document into the core model and pushes selection details to the
 * web UI. Add, delete, undelete and replace events only queue objects into four static lists. On
 * each Rhino idle tick, ProcessEventPipeline drains those lists, dispatching on
 * HTMLViewModel.AppMode to ModelBuilderPipelines, then redraws the output, clears the queues and
 * broadcasts a ModelStateMessage over the websocket. Selection events broadcast metrics or map tag
 * messages instead. EventLock is the shared guard: while it is true nothing is queued or
 * processed, and it is held during document open and while this class deletes objects itself.
 */
using Eto.Forms;

using Rhino;
using Rhino.DocObjects;

using QuaveNex.Core;
using QuaveNex.Core.Models;
using QuaveNex.Core.Pipeline.CreationData;
using QuaveNex.RhinoInterface.InputValidation.Results;
using QuaveNex.RhinoInterface.Constants;
using QuaveNex.RhinoInterface.InputValidation.Validators;
using QuaveNex.RhinoInterface.Models;
using Rhino.Commands;
using QuaveNex.RhinoInterface.CoreModelInterface;
using QuaveNex.RhinoInterface.HTML_UI.HtmlCommsClasses;
using static QuaveNex.RhinoInterface.Constants.Enums;
using QuaveNex.RhinoInterface.HTML_UI.States;
using QuaveNex.RhinoInterface.HTML_UI.MessageToUI;
using QuaveNex.RhinoInterface.HTML_UI.Websockets;
using Rhino.Input;
using Eto.Drawing;
using static QuaveNex.RhinoInterface.HTML_UI.Websockets.WebSocketComms;
using System.Net.NetworkInformation;
using WebSocketSharp;

namespace QuaveNex.RhinoInterface.CoreModelInterface
{
    /// <summary>
    /// Every member is static, so one set of queues and one lock serve the whole Rhino session, and
    /// each method works on RhinoDoc.ActiveDoc rather than on the document that raised the event.
    /// </summary>
    public static class RhinoEventHandler
    {
        /// <summary>
        /// Set from document open, from RunCoreModelUndoOperations and from outside callers; when
        /// true, every queue method and ProcessEventPipeline return at once.
        /// </summary>
        public static bool EventLock { get; set; } = false;

        public static bool ModellingToolModeActive = false;

        public static bool ValidLicense = true;

        /// <summary>
        /// AppMode on this view model selects which pipeline handles replaced, added, removed and
        /// selected objects; it starts in Transit mode.
        /// </summary>
        public static UIViewModel HTMLViewModel = new UIViewModel(ModellingTool.Transit);

        private static bool _isReplacement = false;

        /// <summary>
        /// Pending objects collected between idle ticks; replacements hold the new object Rhino
        /// supplies, not the old one.
        /// </summary>
        static List<RhinoObject> _objectsForReplace = new();

        static List<RhinoObject> _objectsForAddition = new();

        static List<RhinoObject> _objectsForRemoval = new();

        static List<RhinoObject> _objectsForUndelete = new();

        /// <summary>
        /// Handlers are kept in fields so the same delegate instance is passed to both += and -=; a
        /// fresh lambda would not match and could never be unsubscribed.
        /// </summary>
        private static EventHandler<RhinoObjectEventArgs> _undeleteQueueBuilder = (sender, args) =>
        {
            QueueObjectForUndelete(args);
        };

        private static EventHandler _processPipeline = (sender, args) =>
        {
            ProcessEventPipeline(sender, args);
        };

        private static EventHandler<RhinoReplaceObjectEventArgs> _replacementQueueBuilder = (sender, args) =>
        {
            QueueObjectForReplacement(args);
        };

        private static EventHandler<RhinoObjectEventArgs> _addObjectQueueBuilder = (sender, args) =>
        {
            QueueObjectForAddition(args);
        };

        private static EventHandler<RhinoObjectEventArgs> _removeObjectQueueBuilder = (sender, args) =>
        {
            QueueObjectForRemoval(args);
        };

        private static EventHandler<RhinoObjectSelectionEventArgs> _selectObjectHandler = (sender, args) =>
        {
            OnRhinoDocObjectSelection(args);
            ShowObjectInfoEvent(args);
        };

        private static EventHandler<RhinoObjectSelectionEventArgs> _deselectObjectHandler = (sender, args) =>
        {
            OnRhinoDocObjectDeSelection(args);
        };

        private static EventHandler<RhinoDeselectAllObjectsEventArgs> _deselectAllObjectsHandler = (sender, args) =>
        {
            OnAllRhinoDocObjectDeSelection(args);
        };

        private static EventHandler<DocumentOpenEventArgs> _beginOpenHandler = (sender, args) =>
        {
            // Locks event handling while a file loads, so its objects are not queued as user
            // additions.
            RhinoEventHandler.EventLock = true;
        };

        private static EventHandler<DocumentOpenEventArgs> _endOpenReloadHandler = (sender, args) =>
        {
            // Rebuilds the app state from the opened document in the current mode, registered
            // before the unlock handler below.
            ModelBuilderPipelines.ReloadAppPipeline(RhinoDoc.ActiveDoc, RhinoEventHandler.HTMLViewModel.AppMode);
        };

        private static EventHandler<DocumentOpenEventArgs> _endOpenUnlockHandler = (sender, args) =>
        {
            // Subscribed after the reload handler so that, with handlers called in subscription
            // order, the reload runs while the lock is still held and its own object events are
            // ignored.
            RhinoEventHandler.EventLock = false;
        };

        public static UsageStatsMessage UseStatsMessage = new UsageStatsMessage();

        /// <summary>
        /// Must detach exactly the instances SubscribeModelEvents attaches; removing a handler that
        /// was never added has no effect, so this is safe to call first.
        /// </summary>
        public static void UnsubscribeModelEvents()
        {
            RhinoApp.Idle -= _processPipeline; 

            RhinoDoc.ReplaceRhinoObject -= _replacementQueueBuilder;

            RhinoDoc.AddRhinoObject -= _addObjectQueueBuilder;

            RhinoDoc.DeleteRhinoObject -= _removeObjectQueueBuilder;

            RhinoDoc.UndeleteRhinoObject -= _undeleteQueueBuilder;

            RhinoDoc.SelectObjects -= _selectObjectHandler;

            RhinoDoc.DeselectObjects -= _deselectObjectHandler;

            RhinoDoc.DeselectAllObjects -= _deselectAllObjectsHandler;

            RhinoDoc.BeginOpenDocument -= _beginOpenHandler;

            RhinoDoc.EndOpenDocument -= _endOpenReloadHandler;

            RhinoDoc.EndOpenDocument -= _endOpenUnlockHandler;
        }

        //Manages Rhino model event subscriptions
        public static void SubscribeModelEvents()
        {
            // Every reload subscribes again, so the handlers are taken off first and never pile up.
            UnsubscribeModelEvents();

            RhinoApp.Idle += _processPipeline;

            RhinoDoc.ReplaceRhinoObject += _replacementQueueBuilder;

            RhinoDoc.AddRhinoObject += _addObjectQueueBuilder;

            RhinoDoc.DeleteRhinoObject += _removeObjectQueueBuilder;

            RhinoDoc.UndeleteRhinoObject += _undeleteQueueBuilder;

            RhinoDoc.SelectObjects += _selectObjectHandler;

            RhinoDoc.DeselectObjects += _deselectObjectHandler;

            RhinoDoc.DeselectAllObjects += _deselectAllObjectsHandler;

            RhinoDoc.BeginOpenDocument += _beginOpenHandler;

            RhinoDoc.EndOpenDocument += _endOpenReloadHandler;

            RhinoDoc.EndOpenDocument += _endOpenUnlockHandler;
        }

        /// <summary>
        /// Only the first selected object on a layer whose full path contains the map import text
        /// is used. Its "OsmId" user string must parse as a 64-bit integer and be a key in
        /// OSMConstants.FilesByOsmId. For example, "12345" parses to 12345, and tags are read from
        /// the mapped file and broadcast. A value like "abc", or an id with no file, sends nothing.
        /// </summary>
        private static void ShowObjectInfoEvent(RhinoObjectSelectionEventArgs args)
        {
            var doc = RhinoDoc.ActiveDoc;

            var rObj = args.RhinoObjects.FirstOrDefault(obj =>
            {
                return doc.Layers[obj.Attributes.LayerIndex].FullPath.Contains("PELSATIX Map Import");
            });

            if (rObj != null)
            {
                // The user string collection's indexer returns null for a missing key, which the
                // check below handles.
                var OsmId = rObj.Attributes.GetUserStrings()["OsmId"];

                if (OsmId != null && OsmId != "")
                {
                    var parsed = Int64.TryParse(OsmId, out var id);

                    if (parsed == false)
                    {
                        return;
                    }

                    var knownId = OSMConstants.FilesByOsmId.TryGetValue(id, out var path);

                    if (knownId == true)
                    {
                        WebSocketComms.BroadcastMessage(new OsmTagsMessage(OSM.OSMFileReader.FindObjectTags(path, id)));
                    }
                }
            }

            var urbanModelObjects = args.RhinoObjects.Where(obj => 
            {
                return doc.Layers[obj.Attributes.LayerIndex].FullPath.Contains("PELSATIX Urban Model");
            }).ToList();
        }

        /// <summary>
        /// The four queue methods run inside Rhino's document events and only record the object;
        /// the heavier work waits for the idle tick, so that many events from one command are
        /// handled together.
        /// </summary>
        private static void QueueObjectForUndelete(RhinoObjectEventArgs args)
        {
            if(RhinoEventHandler.EventLock)
            {
                return;
            }

            _objectsForUndelete.Add(args.TheObject);
        }

        private static void QueueObjectForRemoval(RhinoObjectEventArgs args)
        {
            if (RhinoEventHandler.EventLock)
            {
                return;
            }

            _objectsForRemoval.Add(args.TheObject);
        }

        private static void QueueObjectForAddition(RhinoObjectEventArgs args)
        {
            if (RhinoEventHandler.EventLock)
            {
                return;
            }

            _objectsForAddition.Add(args.TheObject);
        }

        private static void QueueObjectForReplacement(RhinoReplaceObjectEventArgs args)
        {
            if (RhinoEventHandler.EventLock)
            {
                return;
            }

            _objectsForReplace.Add(args.NewRhinoObject);
        }

        /// <summary>
        /// Runs on every Rhino idle tick, so both early exits keep idle time cheap when nothing is
        /// locked or queued.
        /// </summary>
        private static void ProcessEventPipeline(object? sender, EventArgs e)
        {
            if (RhinoEventHandler.EventLock)
            {
                return;
            }

            if(!(_objectsForReplace.Count > 0 || _objectsForUndelete.Count > 0 || _objectsForAddition.Count > 0 || _objectsForRemoval.Count > 0))
            {
                return;
            }

            // Additions and removals that are also queued as replacements are dropped, so the same
            // object is not handled twice in one batch.
            _objectsForAddition = _objectsForAddition.Where(obj => { return !RhinoEventHandler._objectsForReplace.Contains(obj); }).ToList();

            _objectsForRemoval = _objectsForRemoval.Where(obj => { return !RhinoEventHandler._objectsForReplace.Contains(obj); }).ToList();

            // Replacements take priority. If any are queued, additions and removals are not run in
            // this tick and are lost when the queues are reset. For example, one moved road plus
            // one newly drawn road in the same batch results in only the move being processed.
            if (_objectsForReplace.Count > 0)
            {
                RunReplacementOperations(_objectsForReplace);
            }
            else
            {
                if (_objectsForAddition.Count > 0)
                {
                    RunObjectAddOperations(_objectsForAddition);
                }

                if (_objectsForRemoval.Count > 0)
                {
                    RunObjectRemovalOperations(_objectsForRemoval);
                }
            }

            // Objects brought back by Rhino's undo on the model layers are deleted again, since the
            // model is redrawn from the core model below.
            if (_objectsForUndelete.Count > 0)
            {
                RunCoreModelUndoOperations(_objectsForUndelete);
            }

            // The output pipeline runs on the UI thread, because this handler may not be on it.
            RhinoApp.InvokeOnUiThread(new Action(() =>
            {
                ModelBuilderPipelines.RhinoOutputPipeline(RhinoDoc.ActiveDoc, RhinoEventHandler.HTMLViewModel.AppMode, true, true);
            }));

            // Clearing here means every queued object is acted on at most once, whether or not its
            // pipeline succeeded or returned early.
            ResetEventQueueAndObjects();

            WebSocketComms.BroadcastMessage(new ModelStateMessage()); // If the model changes in any manner, update the ModelStateMessage for the frontend
        }

        public static void ResetEventQueueAndObjects()
        {
            _objectsForReplace.Clear();
            _objectsForAddition.Clear();
            _objectsForRemoval.Clear();
            _objectsForUndelete.Clear();
        }

        private static void OnAllRhinoDocObjectDeSelection(RhinoDeselectAllObjectsEventArgs args)
        {
            // With no tool active the UI is not told to clear its metrics; a single deselection,
            // below, always clears them.
            if(RhinoEventHandler.HTMLViewModel.AppMode == ModellingTool.None)
            {
                return;
            }

            RhinoApp.InvokeOnUiThread(new Action(() =>
            {
                SelectedObjectMetricsMessage.FromEmpty().BroadcastMessage();
            }));
        }

        private static void OnRhinoDocObjectDeSelection(RhinoObjectSelectionEventArgs args)
        {
            RhinoApp.InvokeOnUiThread(new Action(() =>
            {
                SelectedObjectMetricsMessage.FromEmpty().BroadcastMessage();
            }));
        }

        /// <summary>
        /// Takes the lock before deleting so that the DeleteRhinoObject events from its own
        /// deletions are not queued as removals and passed to the core model on the next tick.
        /// </summary>
        private static void RunCoreModelUndoOperations(List<RhinoObject> objectsForUndelete)
        {
            try
            {                
                if (RhinoEventHandler.EventLock)
                {
                    return;
                }

                RhinoEventHandler.EventLock = true;

                var doc = RhinoDoc.ActiveDoc;

                // Keeps only objects whose layer index resolves to a layer that still exists and
                // is not deleted, and whose full path contains the urban model text. Only their
                // ids are deleted.
                var idsForDeletion = objectsForUndelete
                    .Where(o => doc.Layers.FindIndex(o.Attributes.LayerIndex) != null && doc.Layers.FindIndex(o.Attributes.LayerIndex).IsDeleted == false)
                    .Where(o => doc.Layers[o.Attributes.LayerIndex].FullPath.Contains("AIQ Urban Model"))
                    .Select(o => o.Id).ToList();

                if (objectsForUndelete.Count == 0)
                {
                    RhinoEventHandler.EventLock = false;

                    return;
                }

                doc.Objects.Delete(idsForDeletion, true);

                doc.Views.Redraw();

                RhinoEventHandler.EventLock = false;
            }
            catch (Exception ex)
            {
                // The lock is released on failure as well, otherwise every later document event
                // would be ignored.
                MessageBox.Show(ex.Message);
                RhinoEventHandler.EventLock = false;
            }
        }

        /// <summary>
        /// Converts the replaced objects into the data type of the active tool and sends them to
        /// that tool's update pipeline. In each branch an empty conversion result skips the
        /// pipeline. Modes not listed here do nothing.
        /// </summary>
        private static void RunReplacementOperations(List<RhinoObject> replacedObjects)
        {
            try
            {
                if (RhinoEventHandler.EventLock)
                {
                    return;
                }

                var doc = RhinoDoc.ActiveDoc;

                if(replacedObjects.Count == 0 || RhinoEventHandler.HTMLViewModel.AppMode == ModellingTool.None)
                {
                    return;
                }

                if (RhinoEventHandler.HTMLViewModel.AppMode == ModellingTool.Building || RhinoEventHandler.HTMLViewModel.AppMode == ModellingTool.AutoBuilding)
                {
                    var bldgCreationData = RhinoBuildingData.FromExisting(replacedObjects).ToList();

                    if (bldgCreationData.Count == 0)
                    {
                        return;
                    }

                    // Buildings are moved by deleting their old core data and adding it again from
                    // the new geometry.
                    RhinoEventHandler.UpdateSelectedBuildingsPosition(bldgCreationData);
                }
                else if (RhinoEventHandler.HTMLViewModel.AppMode == ModellingTool.Transit)
                {
                    //Convert creation data into core model objects and Rebuild model end-to-end
                    var roadCreationData = RhinoRoadData.FromExisting(replacedObjects);

                    var roadData = RhinoRoadData.ToCoreModelCreationData(roadCreationData.ToList()).ToList();

                    if (roadData.Count == 0)
                    {
                        return;
                    }

                    ModelBuilderPipelines.AddOrUpdateRoadPipeline(roadData, false);
                }
                else if (RhinoEventHandler.HTMLViewModel.AppMode == ModellingTool.LandUse || RhinoEventHandler.HTMLViewModel.AppMode == ModellingTool.Dividers)
                {
                    // Only objects that pass DividerInputValidator are converted; in LandUse mode,
                    // dividers are the only thing a replacement updates.
                    var validInput = new DividerInputValidator(true).ValidateInput(replacedObjects);

                    var dividerReplaceData = RhinoDividerData.ToCoreModelData(RhinoDividerData.Create(validInput.ValidObjects)).ToList();

                    if (dividerReplaceData.Count == 0)
                    {
                        return;
                    }

                    ModelBuilderPipelines.AddOrUpdateParcelDividerPipeline(dividerReplaceData, false);
                }
                else if (RhinoEventHandler.HTMLViewModel.AppMode == ModellingTool.Zones)
                {
                    var rhinoStudyData = RhinoStudyData.FromExisting(replacedObjects);

                    var coreStudyData = RhinoStudyData.ToCoreModelData(rhinoStudyData).ToList();

                    if (coreStudyData.Count == 0)
                    {
                        return;
                    }

                    ModelBuilderPipelines.UpdateStudyAreas(doc, coreStudyData, RhinoEventHandler.HTMLViewModel.AppMode, false);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// OfType drops null results and anything that is not BuildingData. The delete must come
        /// before the add so the old envelopes are gone before new ones are generated.
        /// </summary>
        public static void UpdateSelectedBuildingsPosition(List<RhinoBuildingData> rhinoCreationData)
        {
            var buildingCoreData = rhinoCreationData.Select(x => x.ToCoreModelData()).OfType<BuildingData>().ToList();

            //Rebuild new model and autogenerate the correct envelopes
            ModelBuilderPipelines.DeleteBuildingPipeline(RhinoDoc.ActiveDoc, buildingCoreData, RhinoEventHandler.HTMLViewModel.AppMode, false);

            ModelBuilderPipelines.AddOrUpdateBuildingPipeline(buildingCoreData, RhinoEventHandler.HTMLViewModel.AppMode, false);
        }

        /// <summary>
        /// Additions are acted on only in Transit and Dividers modes. Each path validates first,
        /// converts the valid objects, and calls the add-or-update pipeline only when the
        /// conversion produced data.
        /// </summary>
        private static void RunObjectAddOperations(List<RhinoObject> newObjects)
        {
            try
            {
                if (EventLock || newObjects.Count == 0)
                {
                    return;
                }

                if (HTMLViewModel.AppMode == ModellingTool.Transit)
                {
                    var validInput = new TransitInputValidator().ValidateInput(newObjects);

                    if (validInput.ValidObjects.Count == 0)
                    {
                        return;
                    }

                    //Convert creation data into core model objects and Rebuild model end-to-end
                    var roadCreationData = RhinoRoadData.FromExisting(validInput.ValidObjects);

                    var roadData = RhinoRoadData.ToCoreModelCreationData(roadCreationData.ToList()).ToList();

                    //Rebuild new model and autogenerate the correct envelopes
                    if (roadData.Count == 0)
                    {
                        return;
                    }

                    ModelBuilderPipelines.AddOrUpdateRoadPipeline(roadData, false);
                }
                else if (HTMLViewModel.AppMode == ModellingTool.Dividers)
                {
                    var validInput = new DividerInputValidator(true).ValidateInput(newObjects);

                    if (validInput.ValidObjects.Count == 0)
                    {
                        return;
                    }

                    //Convert creation data into core model objects and Rebuild model end-to-end
                    var dividerCreationData = RhinoDividerData.Create(validInput.ValidObjects);

                    var dividerData = RhinoDividerData.ToCoreModelData(dividerCreationData).ToList();

                    if (dividerData.Count == 0)
                    {
                        return;
                    }

                    ModelBuilderPipelines.AddOrUpdateParcelDividerPipeline(dividerData, false);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Public, so it repeats the lock and empty checks rather than relying on
        /// ProcessEventPipeline's. The ids are taken before those checks, and the Zones branch uses
        /// them.
        /// </summary>
        public static void RunObjectRemovalOperations(List<RhinoObject> removedObjects)
        {
            try
            {
                var removedIDs = removedObjects.Select(obj => obj.Id).ToList();

                if (EventLock || removedObjects.Count == 0)
                {
                    return;
                }

                var doc = RhinoDoc.ActiveDoc;

                switch (HTMLViewModel.AppMode)
                {
                    case ModellingTool.Transit:
                        {
                            var removedObjectData = new TransitInputValidator().ValidateInput(removedObjects);

                            var roadData = RhinoRoadData.FromExisting(removedObjectData.ValidObjects).Select(x => x.ToCoreModelCreationData()).ToList();

                            // All_Invalid and EmptyInput both mean there is no road to
                            // remove, so the pipeline is skipped.
                            if (removedObjectData.Result == ValidationResult.All_Invalid || removedObjectData.Result == ValidationResult.EmptyInput) { break; }

                            //Delete already logged elements and clean up the rhinosettings dictionary
                            ModelBuilderPipelines.RemoveRoadPipeline(roadData, doc, HTMLViewModel.AppMode);
                            break;
                        }

                    case ModellingTool.Building:
                    case ModellingTool.AutoBuilding:
                        {
                            var removedObjectData = new BuildingInputValidator(BuildingGeneratorStartPoint.Mass).ValidateInput(removedObjects);

                            if (removedObjectData.Result == ValidationResult.All_Invalid || removedObjectData.Result == ValidationResult.EmptyInput) { break; }

                            //Convert into core-model creation data
                            var rhinoBuildingData = RhinoBuildingData.FromExisting(removedObjectData.ValidObjects)
                                .Select(x => x.ToCoreModelData()).Where(x => x != null).ToList();

                            //Remove buildings from core model as well as removing the buildings from the envelopes
                            ModelBuilderPipelines.DeleteBuildingPipeline(doc, rhinoBuildingData, HTMLViewModel.AppMode, true);
                            break;
                        }

                    case ModellingTool.Zones:
                        var zoneValidData = new StudyInputValidator().ValidateInput(removedObjects);

                        // At least one removed object must pass the study validator. After that,
                        // the ids of all removed objects, valid or not, are sent to
                        // DeleteStudyAreaPipeline. Returning here has the same effect as break.
                        if (zoneValidData.ValidObjects.Count == 0)
                        {
                            return;
                        }

                        ModelBuilderPipelines.DeleteStudyAreaPipeline(doc, removedIDs, HTMLViewModel.AppMode);
                        break;

                    case ModellingTool.LandUse:
                    case ModellingTool.Dividers:
                        //Convert into core-model creation data
                        var dividerValidData = new DividerInputValidator(true).ValidateInput(removedObjects);

                        // Divider removals are skipped entirely when no removed object is a valid
                        // divider.
                        if (dividerValidData.ValidObjects.Count != 0)
                        {
                            var coreModelData = RhinoDividerData.FromExisting(dividerValidData.ValidObjects).Select(x => x.ToCoreModelData()).ToList();

                            //Delete already logged elements and clean up the rhinosettings dictionary
                            ModelBuilderPipelines.DeleteParcelDividers(doc, coreModelData, HTMLViewModel.AppMode, false);
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Reads the document's whole current selection rather than only the objects in args, so
        /// the metrics describe everything selected.
        /// </summary>
        private static void OnRhinoDocObjectSelection(RhinoObjectSelectionEventArgs args)
        {
            try
            {
                var doc = RhinoDoc.ActiveDoc;

                var selectionList = doc.Objects.GetSelectedObjects(false, false);

                List<Guid> selectedIDs = selectionList.Select(obj => obj.Id).ToList();

                if (selectedIDs.Count == 0)
                {
                    return;
                }

                RhinoApp.InvokeOnUiThread(new Action(() =>
                {
                    // Each selected id is matched against its own key per model type: road
                    // centre-line id, parcel client model id, building envelope id and divider id.
                    var metricsMessageRoads = SelectedObjectMetricsMessage.FromRoads(CoreModelSingelton.Instance.Roads.Where(rd => { return selectedIDs.Contains(rd.CenterLineId); }).ToList());

                    var metricsMessageParcels = SelectedObjectMetricsMessage.FromParcels(CoreModelSingelton.Instance.Parcels.Where(p => { return selectedIDs.Contains(p.ClientModelId); }).ToList());

                    var metricsMessageBuildings = SelectedObjectMetricsMessage.FromBuildings(CoreModelSingelton.Instance.Buildings.Where(bldg => { return selectedIDs.Contains(bldg.EnvelopeId); }).ToList());

                    var metricsMessageDividers = SelectedObjectMetricsMessage.FromDividers(CoreModelSingelton.Instance.Dividers.Where(divider => { return selectedIDs.Contains(divider.Id); }).ToList());

                    List<SelectedObjectMetricsMessage> messageList = new List<SelectedObjectMetricsMessage>();

                    // The list order sets priority by tool. The first non-null message is
                    // broadcast, and the others are discarded. For example, in Building mode, a
                    // selection holding both a road and a building envelope reports the building.
                    switch (HTMLViewModel.AppMode)
                    {
                        case ModellingTool.Transit:
                            messageList = new List<SelectedObjectMetricsMessage>() { metricsMessageRoads, metricsMessageParcels, metricsMessageDividers, metricsMessageBuildings };
                            break;
                        case ModellingTool.LandUse:
                            messageList = new List<SelectedObjectMetricsMessage>() { metricsMessageParcels, metricsMessageRoads, metricsMessageBuildings, metricsMessageDividers };
                            break;
                        case ModellingTool.Building:
                        case ModellingTool.AutoBuilding:
                            messageList = new List<SelectedObjectMetricsMessage>() { metricsMessageBuildings, metricsMessageParcels, metricsMessageRoads, metricsMessageDividers };
                            break;
                        case ModellingTool.Dividers:
                            messageList = new List<SelectedObjectMetricsMessage>() { metricsMessageDividers, metricsMessageRoads, metricsMessageParcels, metricsMessageBuildings };
                            break;
                        case ModellingTool.Zones:
                            break;
                        default: break;
                    }

                    // Zones, None and any other mode leave the list empty, as does a selection
                    // matching nothing, so FromEmpty is broadcast and the UI clears its metrics.
                    var message = messageList.Where(x => x != null).FirstOrDefault() ?? SelectedObjectMetricsMessage.FromEmpty();

                    message.BroadcastMessage();
                }));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
