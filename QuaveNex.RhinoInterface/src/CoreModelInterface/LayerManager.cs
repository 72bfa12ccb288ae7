/*
 * Sets Rhino layer lock states under the "AIQ Urban Model" root so that only the layers for the
 * current modelling tool can be edited. First the whole model tree is locked and the chosen layers
 * and their descendants are unlocked. Then a few sublayers are locked again. The root layer itself
 * is left unlocked in every case, and layer paths that are not found are skipped.
 */
using QuaveNex.RhinoInterface.Constants;
using QuaveNex.RhinoInterface.Helpers;
using Rhino;
using Rhino.DocObjects;

namespace QuaveNex.RhinoInterface.CoreModelInterface
{
    /// <summary>
    /// Manages the state of layers in Rhino
    /// </summary>
    public static class LayerManager
    {
        /// <summary>
        /// Unlocking also unlocks every descendant, so layers such as "Roads::Outline" or the
        /// building floor outline layer would become editable. They are locked only after
        /// LockModelLayersExcept runs, and reversing that order would leave them unlocked.
        /// </summary>
        public static void ToggleLayerStateBasedOnAppMode(RhinoDoc doc, Constants.Enums.ModellingTool appMode)
        {
            var layersToUnlock = new List<string>();
            var layersToLock = new List<string>();
            switch (appMode)
            {
                case Constants.Enums.ModellingTool.Transit:
                    layersToUnlock.Add("AIQ Urban Model::Roads");
                    layersToLock.Add("AIQ Urban Model::Roads::Outline");
                    break;
                case Constants.Enums.ModellingTool.LandUse:
                    layersToUnlock.AddRange(new[] { "AIQ Urban Model::Parcels", "AIQ Urban Model::ParcelDivider" });
                    break;
                case Constants.Enums.ModellingTool.AutoBuilding:
                    layersToUnlock.Add("AIQ Urban Model::Buildings");
                    layersToUnlock.Add("AIQ Urban Model::Parcels");
                    layersToLock.Add(Constants.LayerConstants.BuildingFloorOutlineLayer);
                    break;
                case Constants.Enums.ModellingTool.Building:
                    layersToUnlock.Add("AIQ Urban Model::Buildings");
                    layersToLock.Add(Constants.LayerConstants.BuildingFloorOutlineLayer);
                    break;
                case Constants.Enums.ModellingTool.Zones:
                    layersToUnlock.Add(Constants.LayerConstants.StudyAreaLayer);
                    break;
                case Constants.Enums.ModellingTool.Dividers:
                    layersToUnlock.Add("AIQ Urban Model::ParcelDivider");
                    layersToUnlock.Add("AIQ Urban Model::Parcels");
                    break;
                default:
                    // Unlocking the root unlocks all of its descendants, so any tool not listed
                    // leaves the whole model editable.
                    layersToUnlock.Add("AIQ Urban Model");
                    break;
            }

            LockModelLayersExcept(doc, layersToUnlock);
            layersToLock.ForEach(layer =>
            {
                LayerHelpers.ToggleLockLayer(doc, layer, true);
            });
            // Lock changes only show in the viewports after a redraw.
            doc.Views.Redraw();
        }

        /// <summary>
        /// Locks or unlocks all descendants of the model root, but always unlocks the root itself.
        /// If the root path is missing, nothing changes, because FindByFullPath returns the
        /// supplied DefaultLayerIndex as its not-found value.
        /// </summary>
        public static void ToggleLockModelLayers(RhinoDoc doc, bool lockLayers)
        {
            var modelLayerName = "AIQ Urban Model";
            var layerIndex = doc.Layers.FindByFullPath(modelLayerName, LayerConstants.DefaultLayerIndex);
            if (layerIndex == LayerConstants.DefaultLayerIndex)
            {
                return;
            }
            // GetChildren(true) walks the whole subtree; a null result means no children and is
            // replaced by an empty array.
            var layers = doc.Layers[layerIndex].GetChildren(true) ?? new Layer[0];
            doc.Layers[layerIndex].IsLocked = false;
            foreach (var layer in layers)
            {
                layer.IsLocked = lockLayers;
            }
        }

        /// <summary>
        /// Locks the whole model tree first, then unlocks each named layer and all of its
        /// descendants. Names that don't resolve to a layer are ignored, so an empty list leaves
        /// everything under the root locked.
        /// </summary>
        internal static void LockModelLayersExcept(
            RhinoDoc doc,
            List<string> layersToUnlock,
            bool unlockChildren = true)
        {
            ToggleLockModelLayers(doc, true);
            var unlockedLayers = new List<Layer>();
            foreach (var layer in layersToUnlock)
            {
                var layerIndex = doc.Layers.FindByFullPath(layer, LayerConstants.DefaultLayerIndex);
                if (layerIndex != LayerConstants.DefaultLayerIndex)
                {
                    var namedLayer = doc.Layers[layerIndex];
                    // The children are fetched recursively, so layers nested several levels down
                    // are unlocked as well.
                    var children = namedLayer.GetChildren(true);
                    LayerHelpers.ToggleLockLayer(doc, layer, false);

                    unlockedLayers.Add(namedLayer);
                    namedLayer.IsLocked = false;
                    if (children != null)
                    {
                        foreach (var child in children)
                        {
                            child.IsLocked = false;
                        }
                        unlockedLayers.AddRange(children);
                    }
                }
            }
        }
    }
}
