using QuaveNex.Core.Constants.Enums;
using QuaveNex.Core.Pipeline;
using QuaveNex.Core.Pipeline.CreationData;
using QuaveNex.Core.SiteObjects;
using QuaveNex.MathUtilities;
using QuaveNex.MathUtilities.Geometry_Interfaces;
using QuaveNex.UI.CoreModelInterface;
using QuaveNex.UI.Helpers;
using Microsoft.Win32;
using Rhino;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Color = System.Drawing.Color;


namespace QuaveNex.UI.CoreModelInterface
{
    // previoulsy this static logic was inside RhinoModelInterface, but was taken out as time passed to help with debugging
    //thinking also that where we pass core states to rebuild the rhino model is one of the posibble places to hook into undo/redo functionality
    public static class ModelBuilderPipelines
    {


        public static void AddOrUpdateRoadPipeline(Rhino.RhinoDoc doc, List<TransitData> creationData, Constants.Enums.AppMode currentAppMode)
        {

            // recalucu parcels and roads
            CoreModelEditStepLibrary.TryRemoveRoad(creationData);

            // Any existing copy is removed first, so an update replaces the road and does not add
            // a duplicate.
            CoreModelEditStepLibrary.AddOrUpdateRoad(creationData);

            // recalculate all parcels -new road width woks might eect results
            CoreModelEditStepLibrary.RecalculateParcelsAndRoadRoWs();
            // Dividers split the parcels that have just been recalculated, so they must run after
            // the recalculation.
            CoreModelEditStepLibrary.DivideParcelsAndTransit();
            // Building use comes from the parcel land use, so it must follow any change to
            // parcels.
            CoreModelEditStepLibrary.RefreshBuildingUse();
            // recalculate study area metrics
            CoreModelEditStepLibrary.RefreshStudyAreaMetrics();
            //Rhino model
            RhinoModelEditStepLibrary.ReplaceRhinoModel(doc, false);
            // Runs after the model has been rebuilt, so the newly drawn layers get the locks for
            // the current mode.
            LayerManager.ToggleLayerStateBasedOnAppMode(doc, currentAppMode);
        }


        public static void ChangeParcelUsePipeline(Rhino.RhinoDoc doc, List<Guid> parcelIds, Landuse newUse, Constants.Enums.AppMode currentAppMode)
        {

            // Parcel geometry does not change here, so the parcel recalculation and divider steps
            // are skipped.
            CoreModelEditStepLibrary.UpdateParcelUse(parcelIds, newUse);
            CoreModelEditStepLibrary.RefreshBuildingUse();
            // recalculate study area metrics
            CoreModelEditStepLibrary.RefreshStudyAreaMetrics();
            //Rhino model
            RhinoModelEditStepLibrary.ReplaceRhinoModel(doc, false);

            LayerManager.ToggleLayerStateBasedOnAppMode(doc, currentAppMode);
        }

        /// <summary>
        /// Updates the core model only. The Rhino model and the layer locks are left as they are.
        /// </summary>
        public static void RefreshStudyAreaMetricsPipeline()
        {
            // divie any existing parcels and transit
            CoreModelEditStepLibrary.DivideParcelsAndTransit();
            // recalculate study area metrics
            CoreModelEditStepLibrary.RefreshStudyAreaMetrics();
        }

        public static void AddOrUpdateParcelDividerPipeline(Rhino.RhinoDoc doc, List<DividerData> dividerData, Constants.Enums.AppMode currentAppMode)
        {


            // Dividers that already exist are removed by ID before the new data is added, so
            // resubmitting a divider updates it instead of adding a duplicate.
            CoreModelEditStepLibrary.TryRemoveDividers(dividerData.Select(x => x.ID).ToList());
            CoreModelEditStepLibrary.AddDividers(dividerData);


            CoreModelEditStepLibrary.RecalculateParcelsAndRoadRoWs();
            CoreModelEditStepLibrary.DivideParcelsAndTransit();
            CoreModelEditStepLibrary.RefreshBuildingUse();
            // recalculate study area metrics
            CoreModelEditStepLibrary.RefreshStudyAreaMetrics();

            //Rhino model
            RhinoModelEditStepLibrary.ReplaceRhinoModel(doc, false);
            LayerManager.ToggleLayerStateBasedOnAppMode(doc, currentAppMode);
        }

        /// <summary>
        /// If no dividers were removed, the rebuild and redraw are skipped entirely.
        /// </summary>
        public static void DeleteParcelDividers(Rhino.RhinoDoc doc, List<Guid> dividerIds, Constants.Enums.AppMode currentAppMode)
        {
            
            bool removed = CoreModelEditStepLibrary.TryRemoveDividers(dividerIds);
            if (removed)
            {

                // As when dividers are added, parcels are recalculated so the removed divider's
                // cut goes.
                CoreModelEditStepLibrary.RecalculateParcelsAndRoadRoWs();
                CoreModelEditStepLibrary.DivideParcelsAndTransit();
                CoreModelEditStepLibrary.RefreshBuildingUse();
                // recalculate study area metrics
                CoreModelEditStepLibrary.RefreshStudyAreaMetrics();

                //Rhino model
                RhinoModelEditStepLibrary.ReplaceRhinoModel(doc, false);
                LayerManager.ToggleLayerStateBasedOnAppMode(doc, currentAppMode);
            }
        }

        /// <summary>
        /// The model is rebuilt with true here, while the road, parcel use and divider edits pass
        /// false.
        /// </summary>
        internal static void AddOrUpdateBuildingPipeline(RhinoDoc doc, List<BuildingData> buildingData, Constants.Enums.AppMode currentAppMode)
        {
            CoreModelEditStepLibrary.AddOrUpdateBuilding(buildingData);
            CoreModelEditStepLibrary.RefreshBuildingUse();
            // recalculate study area metrics
            CoreModelEditStepLibrary.RefreshStudyAreaMetrics();

            //Rhino model
            RhinoModelEditStepLibrary.ReplaceRhinoModel(doc, true);
            LayerManager.ToggleLayerStateBasedOnAppMode(doc, currentAppMode);
        }

        internal static void DeleteBuildingPipeline(RhinoDoc doc, List<BuildingData> buildingData, Constants.Enums.AppMode currentAppMode)
        {
            // An empty list returns early without rebuilding the model.
            if (buildingData.Count == 0)
                return;

            // Building use is not refreshed after a deletion. Only the study area metrics are
            // recalculated.
            CoreModelEditStepLibrary.TryDeleteBuildings(buildingData);
            CoreModelEditStepLibrary.RefreshStudyAreaMetrics();
            //Rhino model
            RhinoModelEditStepLibrary.ReplaceRhinoModel(doc, true);
            LayerManager.ToggleLayerStateBasedOnAppMode(doc, currentAppMode);

        }


        // study area pipeline methods

        internal static void AddStudyAreaPipeline(RhinoDoc doc, List<StudyData> studyData, Constants.Enums.AppMode currentAppMode)
        {
            CoreModelEditStepLibrary.AddOrUpdateStudyArea(studyData);
            
            // Parcels are recalculated because adding a study area can change how they are
            // clipped.
            CoreModelEditStepLibrary.RecalculateParcelsAndRoadRoWs(); //   (in case they fall withing this new site)
            CoreModelEditStepLibrary.DivideParcelsAndTransit();
            CoreModelEditStepLibrary.RefreshBuildingUse();
            CoreModelEditStepLibrary.RefreshStudyAreaMetrics();

            //Rhino model
            RhinoModelEditStepLibrary.ReplaceRhinoModel(doc, true);
            LayerManager.ToggleLayerStateBasedOnAppMode(doc, currentAppMode);
        }

        internal static void DeleteStudyAreaPipeline(RhinoDoc doc, List<Guid> guids, Constants.Enums.AppMode currentAppMode)
        {
            CoreModelEditStepLibrary.DeleteStudyAreas(guids);
            // Parcels are recalculated because removing a study area can change how they are
            // clipped.
            CoreModelEditStepLibrary.RecalculateParcelsAndRoadRoWs(); // update parcels to be clipped ot new sites
            CoreModelEditStepLibrary.DivideParcelsAndTransit();
            CoreModelEditStepLibrary.RefreshBuildingUse();
            CoreModelEditStepLibrary.RefreshStudyAreaMetrics();

            //Rhino model
            RhinoModelEditStepLibrary.ReplaceRhinoModel(doc, true);
            LayerManager.ToggleLayerStateBasedOnAppMode(doc, currentAppMode);
        }

        internal static void UpdateStudyAreas(RhinoDoc doc, List<StudyData> studyData, Constants.Enums.AppMode currentAppMode)
        {

            // The add pipeline doubles as the update pipeline for study areas.
            AddStudyAreaPipeline(doc, studyData, currentAppMode);
        }

        // app start pipelines

        internal static void ReloadAppPipeline(RhinoDoc doc, Constants.Enums.AppMode currentAppMode)
        {
            // load the current state of the model into memory
            var landuseCreationData = RhinoModelEditStepLibrary.ExtractRhinoLanduseData(doc); // needed if there exiss landure but no parcels
            // Every piece of data is read from the Rhino document before the core model is
            // cleared, because clearing would otherwise lose the state being reloaded.
            var transitData = RhinoModelEditStepLibrary.ExtractTransitFromRhino(doc);
            var studyAreaData = RhinoModelEditStepLibrary.ExtractStudyAreasFromRhino(doc);
            var buildingData = RhinoModelEditStepLibrary.ExtractBuildingCreationDataFromRhino(doc);
            var dividerData = RhinoModelEditStepLibrary.ExtractDividerData(doc);


            // partial reset of app
            CoreModelEditStepLibrary.ClearCoreModel();

            // Add transit
            CoreModelEditStepLibrary.AddOrUpdateRoad(transitData);
            // add study area metrics:
            CoreModelEditStepLibrary.AddOrUpdateStudyArea(studyAreaData);
            //add bldgs
            CoreModelEditStepLibrary.AddOrUpdateBuilding(buildingData);
            // recalculate all parcels -new road width woks might eect results
            CoreModelEditStepLibrary.RecalculateParcelsAndRoadRoWs();

            // Saved land uses are matched onto the newly generated parcels by closest point. This
            // must come after the parcels are recalculated and before the dividers split them.
            CoreModelEditStepLibrary.EditParcelUsesByClosestPoint(landuseCreationData);
            
            // Add dividers
            CoreModelEditStepLibrary.AddDividers(dividerData);
            // Divider divide
            CoreModelEditStepLibrary.DivideParcelsAndTransit();
            // The buildings were added before the parcels existed, so their use is set from the
            // parcels now.
            CoreModelEditStepLibrary.RefreshBuildingUse();

            // Rebuild Rhino
            RhinoModelEditStepLibrary.ReplaceRhinoModel(doc, true);
            // The metrics are refreshed after the Rhino rebuild, because they need the buildings to
            // be made first.
            LayerManager.ToggleLayerStateBasedOnAppMode(doc, currentAppMode);
            
            // recalculate study area metrics -> not able to do if bldgs are not made yet
            CoreModelEditStepLibrary.RefreshStudyAreaMetrics();
            
        }

        //transit remove method
        internal static void RemoveRoadPipeline(List<TransitData> transitData, Rhino.RhinoDoc doc, Constants.Enums.AppMode currentAppMode)
        {
            // recalucu parcels and roads
            CoreModelEditStepLibrary.TryRemoveRoad(transitData);
            
            // recalculate all parcels -new road width woks might eect results
            CoreModelEditStepLibrary.RecalculateParcelsAndRoadRoWs();
            CoreModelEditStepLibrary.DivideParcelsAndTransit();
            // Building use comes from the parcel land use, so it must follow the recalculated
            // parcels, as in the add-or-update road pipeline.
            CoreModelEditStepLibrary.RefreshBuildingUse();
            CoreModelEditStepLibrary.RefreshStudyAreaMetrics();
            //Rhino model
            RhinoModelEditStepLibrary.ReplaceRhinoModel(doc,false);
            LayerManager.ToggleLayerStateBasedOnAppMode(doc, currentAppMode);
        }
    }
}
