/*
 * Connects Rhino-side edits to the core model, then writes the result back to the Rhino document.
 * Each pipeline returns early when RhinoEventHandler.ValidLicense is false. It then runs an
 * ordered series of CoreModelEditStepLibrary steps against the shared core model. When asked, it
 * ends with RhinoOutputPipeline, which redraws the document, applies layer locks for the tool,
 * refreshes study-area metrics and can store an undo point. Edits that change roads, dividers or
 * study areas all go on to recalculate parcels and road rights of way, divide parcels and transit,
 * and refresh building use, in that order.
 */
using QuaveNex.Core.Factories.Models;
using QuaveNex.Core.ModelEditActions;
using QuaveNex.Core.Models;
using QuaveNex.Core.Pipeline;
using QuaveNex.Core.Pipeline.CreationData;
using Eto.Forms;
using Rhino;

namespace QuaveNex.RhinoInterface.CoreModelInterface
{
    public static class ModelBuilderPipelines
    {
        /// <summary>
        /// An update is done as a remove followed by an add of the same transit data. This is the
        /// only pipeline that shows a message box when the license check fails; the others return
        /// silently.
        /// </summary>
        static public void AddOrUpdateRoadPipeline(
            List<TransitData> creationData,
            bool updateRhino = false)
        {
            if (!RhinoEventHandler.ValidLicense)
            {
                MessageBox.Show("Invalid license");
                return;
            }

            CoreModelEditStepLibrary.TryRemoveRoad(creationData);
            CoreModelEditStepLibrary.AddOrUpdateRoad(creationData);
            // Parcels must be rebuilt from the new roads before division runs. Building use is
            // refreshed last so it reflects the final parcels.
            CoreModelEditStepLibrary.RecalculateParcelsAndRoadRoWs();
            CoreModelEditStepLibrary.DivideParcelsAndTransit();
            CoreModelEditStepLibrary.RefreshBuildingUse();
            if (updateRhino)
            {
                RhinoOutputPipeline(RhinoDoc.ActiveDoc,
                    Constants.Enums.ModellingTool.Transit,
                    regenerateBuildings: true,
                    withHistoryUpdate: true);
            }
        }

        /// <summary>
        /// This changes only the core model. Nothing is redrawn and no history is stored, so a
        /// caller must run RhinoOutputPipeline to see or undo the change.
        /// </summary>
        static public void ChangeParcelUsePipeline(List<Guid> parcelIds, string newUse)
        {
            if (!RhinoEventHandler.ValidLicense)
            {
                return;
            }
            CoreModelEditStepLibrary.UpdateParcelUse(parcelIds, newUse);
            CoreModelEditStepLibrary.RefreshBuildingUse();
        }

        /// <summary>
        /// Follows the same sequence as the road pipeline. Existing dividers matching the data are
        /// removed before being re-added, so repeated calls update them rather than duplicating
        /// them.
        /// </summary>
        static public void AddOrUpdateParcelDividerPipeline(
            List<DividerData> dividerData,
            bool updateRhino = false)
        {
            if (!RhinoEventHandler.ValidLicense)
            {
                return;
            }
            CoreModelEditStepLibrary.TryRemoveDividers(dividerData);
            CoreModelEditStepLibrary.AddDividers(dividerData);
            CoreModelEditStepLibrary.RecalculateParcelsAndRoadRoWs();
            CoreModelEditStepLibrary.DivideParcelsAndTransit();
            CoreModelEditStepLibrary.RefreshBuildingUse();
            if (updateRhino)
            {
                RhinoOutputPipeline(RhinoDoc.ActiveDoc,
                    Constants.Enums.ModellingTool.Dividers,
                    regenerateBuildings: true,
                    withHistoryUpdate: true);
            }
        }

        /// <summary>
        /// If TryRemoveDividers reports failure, nothing is recalculated and the Rhino document is
        /// left as it was.
        /// </summary>
        static public void DeleteParcelDividers(RhinoDoc doc, List<DividerData> dividerData,
            Constants.Enums.ModellingTool currentAppMode, bool updateRhino = false)
        {
            if (!RhinoEventHandler.ValidLicense)
            {
                return;
            }
            var result = CoreModelEditStepLibrary.TryRemoveDividers(dividerData);
            if (!result)
            {
                return;
            }
            // As when dividers are added, parcels are recalculated so the removed divider's cut goes.
            CoreModelEditStepLibrary.RecalculateParcelsAndRoadRoWs();
            CoreModelEditStepLibrary.DivideParcelsAndTransit();
            CoreModelEditStepLibrary.RefreshBuildingUse();
            //rhino changes
            if (updateRhino)
            {
                RhinoOutputPipeline(doc, currentAppMode,
                    regenerateBuildings: true,
                    withHistoryUpdate: true);
            }
        }

        /// <summary>
        /// Building edits don't recalculate parcels. Only building use and study-area metrics are
        /// refreshed.
        /// </summary>
        static internal void AddOrUpdateBuildingPipeline(
            List<BuildingData> buildingData,
            Constants.Enums.ModellingTool appMode,
            bool triggerRhinoUpdate = false)
        {
            if (!RhinoEventHandler.ValidLicense)
            {
                return;
            }
            CoreModelEditStepLibrary.AddOrUpdateBuilding(buildingData);
            CoreModelEditStepLibrary.RefreshBuildingUse();
            CoreModelEditStepLibrary.RefreshStudyAreaMetrics();
            if (triggerRhinoUpdate)
            {
                RhinoOutputPipeline(RhinoDoc.ActiveDoc, appMode,
                    regenerateBuildings: true,
                    withHistoryUpdate: true);
            }
        }

        /// <summary>
        /// Buildings already on the layouts' parcels are removed first. The buildings of every
        /// layout are then flattened into one list and added in a single call. The redraw uses the
        /// tool currently held by the HTML view model.
        /// </summary>
        static internal void AutoGenerateBuildingsOnParcel(
            List<BuildingLayout> layoutsToAdd,
            bool updateRhino = false)
        {
            if (!RhinoEventHandler.ValidLicense)
            {
                return;
            }
            CoreModelEditStepLibrary.RemoveBuildingsOnParcels(layoutsToAdd);
            CoreModelEditStepLibrary.AddOrUpdateBuilding(layoutsToAdd.SelectMany(x => x.Buildings).ToList());
            CoreModelEditStepLibrary.RefreshBuildingUse();

            if (updateRhino)
            {
                RhinoOutputPipeline(RhinoDoc.ActiveDoc,
                    RhinoEventHandler.HTMLViewModel.AppMode,
                    regenerateBuildings: true,
                    withHistoryUpdate: true);
            }
        }

        /// <summary>
        /// An empty list returns before any core call, so no redraw or history entry happens.
        /// Unlike the add pipelines, building use is not refreshed here.
        /// </summary>
        static internal void DeleteBuildingPipeline(RhinoDoc doc,
            List<BuildingData> buildingData,
            Constants.Enums.ModellingTool currentAppMode,
            bool triggerRhinoUpdate = false)
        {
            if (!RhinoEventHandler.ValidLicense)
            {
                return;
            }
            if (buildingData.Count == 0)
            {
                return;
            }
            CoreModelEditStepLibrary.TryDeleteBuildings(buildingData);
            if (triggerRhinoUpdate)
            {
                RhinoOutputPipeline(doc, currentAppMode,
                    regenerateBuildings: true,
                    withHistoryUpdate: true);
            }
        }

        /// <summary>
        /// Study areas are added or updated first, because the parcel recalculation that follows
        /// depends on them.
        /// </summary>
        static internal void AddStudyAreaPipeline(RhinoDoc doc, List<StudyData> studyData,
            Constants.Enums.ModellingTool currentAppMode,
            bool triggerRhinoUpdate = false)
        {
            if (!RhinoEventHandler.ValidLicense)
            {
                return;
            }
            CoreModelEditStepLibrary.AddOrUpdateStudyArea(studyData);
            CoreModelEditStepLibrary.RecalculateParcelsAndRoadRoWs();
            CoreModelEditStepLibrary.DivideParcelsAndTransit();
            CoreModelEditStepLibrary.RefreshBuildingUse();
            if (triggerRhinoUpdate)
            {
                RhinoOutputPipeline(doc, currentAppMode,
                    regenerateBuildings: true,
                    withHistoryUpdate: true);
            }
        }

        /// <summary>
        /// Unlike most pipelines, this one always writes back to Rhino and stores history, with no
        /// flag to skip it.
        /// </summary>
        static internal void DeleteStudyAreaPipeline(RhinoDoc doc, List<Guid> guids, Constants.Enums.ModellingTool currentAppMode)
        {
            if (!RhinoEventHandler.ValidLicense)
            {
                return;
            }
            CoreModelEditStepLibrary.DeleteStudyAreas(guids);
            CoreModelEditStepLibrary.RecalculateParcelsAndRoadRoWs();
            CoreModelEditStepLibrary.DivideParcelsAndTransit();        
            CoreModelEditStepLibrary.RefreshBuildingUse();
            RhinoOutputPipeline(doc, currentAppMode, regenerateBuildings: true, withHistoryUpdate: true);
        }

        /// <summary>
        /// AddStudyAreaPipeline is called without its update flag, so the Rhino output and history
        /// entry happen at most once, here.
        /// </summary>
        static internal void UpdateStudyAreas(RhinoDoc doc, List<StudyData> studyData,
            Constants.Enums.ModellingTool currentAppMode,
            bool updateRhino = false)
        {
            if (!RhinoEventHandler.ValidLicense)
            {
                return;
            }

            //for copying study areas, the study areas will already exist
            AddStudyAreaPipeline(doc, studyData, currentAppMode);
            if (updateRhino)
            {
                RhinoOutputPipeline(doc, currentAppMode,
                    regenerateBuildings: true,
                    withHistoryUpdate: true);
            }
        }

        /// <summary>
        /// Rebuilds the core model entirely from what is in the Rhino document. All data is
        /// extracted before ClearCoreModel runs. The steps are then replayed in dependency order:
        /// land uses, roads, study areas, dividers, parcel recalculation and division. Parcel uses
        /// are reapplied by nearest centroid point only after the new parcels exist, and buildings
        /// come last.
        /// </summary>
        public static void ReloadAppPipeline(RhinoDoc doc, Constants.Enums.ModellingTool currentAppMode)
        {
            if (!RhinoEventHandler.ValidLicense)
            {
                return;
            }
            RhinoEventHandler.SubscribeModelEvents();
            var landuses = RhinoModelEditStepLibrary.ExtractRhinoLanduseData(doc, out var centroidPointToLanduseMap);
            var transit = RhinoModelEditStepLibrary.ExtractTransitFromRhino(doc);
            var studyAreas = RhinoModelEditStepLibrary.ExtractStudyAreasFromRhino(doc);
            var buildings = RhinoModelEditStepLibrary.ExtractBuildingCreationDataFromRhino(doc);
            var dividerData = RhinoModelEditStepLibrary.ExtractDividerData(doc);

            CoreModelEditStepLibrary.ClearCoreModel();
            CoreModelEditStepLibrary.SetLanduses(landuses);

            CoreModelEditStepLibrary.AddOrUpdateRoad(transit);
            CoreModelEditStepLibrary.AddOrUpdateStudyArea(studyAreas);
            CoreModelEditStepLibrary.AddDividers(dividerData);
            CoreModelEditStepLibrary.RecalculateParcelsAndRoadRoWs();
            CoreModelEditStepLibrary.DivideParcelsAndTransit();
            CoreModelEditStepLibrary.EditParcelUsesByClosestPoint(centroidPointToLanduseMap);
            CoreModelEditStepLibrary.AddOrUpdateBuilding(buildings);
            RhinoOutputPipeline(doc, currentAppMode,
                regenerateBuildings: true,
                withHistoryUpdate: true);
        }

        /// <summary>
        /// Layer locks are set after the drawing is replaced so that newly created layers get the
        /// right state for the mode. With the history flag the drawn model is stored as the state
        /// the next undo returns to.
        /// </summary>
        public static void RhinoOutputPipeline(RhinoDoc doc, Constants.Enums.ModellingTool currentAppMode, bool regenerateBuildings, bool withHistoryUpdate = true)
        {
            // The document is replaced before layer locking so that layers created during the
            // redraw receive the tool's lock state.
            RhinoModelEditStepLibrary.ReplaceRhinoModel(doc, regenerateBuildings);
            LayerManager.ToggleLayerStateBasedOnAppMode(doc, currentAppMode);
            CoreModelEditStepLibrary.RefreshStudyAreaMetrics();
            if (withHistoryUpdate)
            {
                CoreModelEditStepLibrary.StoreHistory();
            }
        }

        /// <summary>
        /// This changes only the core model and does not redraw the document or store history; the
        /// caller must do that.
        /// </summary>
        internal static void RemoveRoadPipeline(List<TransitData> transitData, RhinoDoc doc,
            Constants.Enums.ModellingTool currentAppMode)
        {
            if (!RhinoEventHandler.ValidLicense)
            {
                return;
            }
            CoreModelEditStepLibrary.TryRemoveRoad(transitData);
            CoreModelEditStepLibrary.RecalculateParcelsAndRoadRoWs();
            CoreModelEditStepLibrary.DivideParcelsAndTransit();
            CoreModelEditStepLibrary.RefreshBuildingUse();
        }

        /// <summary>
        /// The document is redrawn only when Undo reports that it moved. History storing is turned
        /// off so the restored state isn't recorded as a new undo point.
        /// </summary>
        internal static void TryRollBack()
        {
            if (!RhinoEventHandler.ValidLicense)
            {
                return;
            }
            if (HistoryAction.Undo())
            {
                RhinoOutputPipeline(RhinoDoc.ActiveDoc, RhinoEventHandler.HTMLViewModel.AppMode, regenerateBuildings: true, withHistoryUpdate: false);
            }
        }

        /// <summary>
        /// Mirrors TryRollBack. A successful Redo is drawn without storing history, to keep the
        /// redo chain intact.
        /// </summary>
        internal static void TryRollForward()
        {
            if (!RhinoEventHandler.ValidLicense)
            {
                return;
            }
            if (HistoryAction.Redo())
            {
                RhinoOutputPipeline(RhinoDoc.ActiveDoc, RhinoEventHandler.HTMLViewModel.AppMode, regenerateBuildings: true, withHistoryUpdate: false);
            }
        }
    }
}
