/*
 * Controls which layers under the "QuaveNex" root layer can be edited in each app mode.
 * ToggleLayerStateBasedOnAppMode maps the mode to layer full paths. LockModelLayersExcept then
 * locks the root's descendants through ToggleLockModelLayers and unlocks each listed layer
 * together with its subtree. A second list of layers is locked again before the views redraw.
 */
using QuaveNex.UI.Constants;
using QuaveNex.UI.Helpers;
using Rhino;
using Rhino.DocObjects;
using System.Collections.Generic;
using static QuaveNex.UI.Constants.Enums;

namespace QuaveNex.UI.Actions
{
    public static class CoreModelToRhino
    {
        /// <summary>
        /// Paths that are not found in the document are skipped, so an empty or entirely unknown
        /// list leaves every layer under the root locked.
        /// </summary>
        internal static void LockModelLayersExcept(RhinoDoc doc, List<string> layersToUnlock, bool unlockChildren = true)
        {
            ToggleLockModelLayers(doc, true);
            var unlocked = new List<Layer>();

            foreach (var layerFullPath in layersToUnlock)
            {
                var index = doc.Layers.FindByFullPath(layerFullPath, LayerConstants.DefaultLayerIndex);
                if (index == LayerConstants.DefaultLayerIndex)
                    continue;

                var layer = doc.Layers[index];
                // Passing true returns all descendants, so the whole subtree is unlocked and not
                // only the direct children.
                var children = layer.GetChildren(true);
                LayerHelpers.ToggleLockLayer(doc, layerFullPath, false);
                unlocked.Add(layer);
                layer.IsLocked = false;

                if (children == null)
                    continue;

                foreach (var child in children)
                    child.IsLocked = false;

                unlocked.AddRange(children);
            }
        }

        internal static void ToggleLockModelLayers(RhinoDoc doc, bool lockLayers)
        {
            // The root itself is always unlocked, even when lockLayers is true, so only its
            // descendants take the requested state. A document without the root layer is left
            // unchanged.
            var index = doc.Layers.FindByFullPath("QuaveNex", LayerConstants.DefaultLayerIndex);
            if (index == LayerConstants.DefaultLayerIndex)
                return;

            var children = doc.Layers[index].GetChildren(true);
            doc.Layers[index].IsLocked = false;
            if (children == null)
                return;

            foreach (var child in children)
                child.IsLocked = lockLayers;
        }

        internal static void ToggleLayerStateBasedOnAppMode(RhinoDoc doc, AppMode appMode)
        {
            var layersToExcludeOrShow = new List<string>();
            var layersToSemiExclude = new List<string>();

            // AppMode.None lists the root path itself, which unlocks the whole model.
            switch (appMode)
            {
                case AppMode.Road:
                    layersToExcludeOrShow.Add("QuaveNex::Roads");
                    break;
                case AppMode.LandUse:
                    layersToExcludeOrShow.Add("QuaveNex::Parcels");
                    layersToExcludeOrShow.Add("QuaveNex::ParcelDivider");
                    break;
                case AppMode.Building:
                    layersToExcludeOrShow.Add("QuaveNex::Buildings");
                    layersToSemiExclude.Add(LayerConstants.BuildingFloorOutlineLayer);
                    break;
                case AppMode.StudyArea:
                    layersToExcludeOrShow.Add(LayerConstants.StudyAreaLayer);
                    break;
                case AppMode.None:
                    layersToExcludeOrShow.Add("QuaveNex");
                    break; 
            }

            LockModelLayersExcept(doc, layersToExcludeOrShow, true);

            // These layers are locked after the unlock pass so that unlocking an enclosing subtree
            // cannot override them. In Building mode, the floor outline layer therefore ends up
            // locked.
            layersToSemiExclude.ForEach(layer =>
            {
                LayerHelpers.ToggleLockLayer(doc, layer, true);
            });
           
            doc.Views.Redraw();
        }
    }
}
