/*
 * Sets which layers under the "QuaveNex" top layer can be edited in each app mode.
 * ToggleLayerStateBasedOnAppMode picks the layers to unlock and the sublayers to lock again for
 * the mode. It passes them to LockModelLayersExcept, which first locks every descendant of
 * "QuaveNex" through ToggleLockModelLayers and then unlocks each named layer with all of its
 * children. The relock list is applied only after that, and then the views are redrawn.
 */
using QuaveNex.UI.Constants;
using QuaveNex.UI.Constants.Enums;
using QuaveNex.UI.Helpers;
using Rhino;
using Rhino.DocObjects;
using System.Collections.Generic;
using System.Windows;

namespace QuaveNex.UI.CoreModelInterface
{
    public static class LayerManager
    {

        public static void ToggleLayerStateBasedOnAppMode(RhinoDoc doc, AppMode appMode)
        {

            // lock all except the selected layer
            List<string> layersToUnlock = new List<string>();
            // Holds sublayers that are locked again after their parent has been unlocked.
            List<string> layersToLock = new List<string>();
            switch (appMode)
            {
                
                case AppMode.Transit:
                    layersToUnlock.Add("QuaveNex::Roads");
                    // In Transit mode the Roads subtree becomes editable, but its Outline sublayer
                    // is locked again.
                    layersToLock.Add("QuaveNex::Roads::Outline");
                    break;
                case AppMode.LandUse:
                    layersToUnlock.Add("QuaveNex::Parcels");
                    layersToUnlock.Add("QuaveNex::ParcelDivider");
                    break;
                case AppMode.Building:
                    layersToUnlock.Add("QuaveNex::Buildings");
                    layersToLock.Add(LayerConstants.BuildingFloorOutlineLayer);
                    break;
                case AppMode.StudyArea:
                    layersToUnlock.Add(LayerConstants.StudyAreaLayer);
                    break;
                default:
                    // Unlocking the top layer unlocks all of its descendants, so every model layer
                    // can be edited.
                    layersToUnlock.Add("QuaveNex");
                    break;
                    
            }

            LockModelLayersExcept(doc, layersToUnlock);

            // This must run after LockModelLayersExcept, because that call unlocks each child of
            // an unlocked layer, which would undo these locks.
            layersToLock.ForEach(layer => LayerHelpers.ToggleLockLayer(doc, layer, true));
            // refresh rhino
            doc.Views.Redraw();
        }
        public static void ToggleLockModelLayers(RhinoDoc doc, bool lockLayers)
        {
            // Find the top-level model layer by its full path
            int parentIndex = doc.Layers.FindByFullPath("QuaveNex", LayerConstants.DefaultLayerIndex); // Find the parent layer by its name
            // If the top layer is not found, nothing is locked or unlocked.
            if (parentIndex == LayerConstants.DefaultLayerIndex)
            {
                return;
            }

            // Get all child layers of the "Parent Layer"
            Layer[] childLayers = doc.Layers[parentIndex].GetChildren(true);
            // The top layer is always left unlocked, and only its descendants take the lockLayers
            // value.
            doc.Layers[parentIndex].IsLocked = false;

            // Loop through each child layer and set its lock state
            foreach (Layer childLayer in childLayers)
            {
                childLayer.IsLocked = lockLayers; // Lock the child layer
            }
        }

        internal static void LockModelLayersExcept(RhinoDoc doc, List<string> layersToUnlock, bool unlockChildren = true)
        {
            ToggleLockModelLayers(doc, true);

            // unlock the requested layers
            List<Layer> unlockedLayers = new List<Layer>();

            foreach (var layerName in layersToUnlock)
            {
                int layerTableIndex = doc.Layers.FindByFullPath(layerName, LayerConstants.DefaultLayerIndex);
                // Names that are not found are skipped without error.
                if (layerTableIndex != LayerConstants.DefaultLayerIndex)
                {
                    Layer layer = doc.Layers[layerTableIndex];
                    // Includes nested descendants, so unlocking "QuaveNex::Buildings" also unlocks
                    // its floor outline layer.
                    Layer[] children = layer.GetChildren(true);

                    LayerHelpers.ToggleLockLayer(doc, layerName, false);
                    unlockedLayers.Add(layer);
                    layer.IsLocked = false;
                    if (children != null)
                    {
                        foreach (Layer child in children)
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
