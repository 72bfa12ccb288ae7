/*
 * Layer utilities for the Rhino document: finding or creating layers by full path, locking them,
 * and reading land uses from the Parcels sublayers. Also builds and parses road centreline layer
 * names that carry the road width, and deletes layer subtrees or their objects. Every lookup uses
 * FindByFullPath with LayerConstants.DefaultLayerIndex as the not-found value and checks against
 * it.
 */
using QuaveNex.RhinoInterface.Constants;
using QuaveNex.Core.Models;
using Rhino;
using Rhino.DocObjects;
using System.Drawing;

namespace QuaveNex.RhinoInterface.Helpers
{
    public static class LayerHelpers
    {
        /// <summary>
        /// If the layer already exists, its index is returned and the colour argument is ignored.
        /// Otherwise AddPath creates the full path with the given colour, or black when none is
        /// given.
        /// </summary>
        public static int CreateOrGetLayerIndex(RhinoDoc doc, string layerName, Color? layerColor = null)
        {
            var col = layerColor ?? System.Drawing.Color.Black;
            var layerIndex = doc.Layers.FindByFullPath(layerName, LayerConstants.DefaultLayerIndex);
            if (layerIndex == LayerConstants.DefaultLayerIndex)
            {
                layerIndex = doc.Layers.AddPath(layerName, col);
            }
            return layerIndex;
        }

        public static void ToggleLockLayer(RhinoDoc doc, string layerName, bool lockLayer)
        {
            var layerIndex = doc.Layers.FindByFullPath(layerName, LayerConstants.DefaultLayerIndex);

            if (layerIndex != LayerConstants.DefaultLayerIndex)
            {
                doc.Layers[layerIndex].IsLocked = lockLayer;
            }
        }

        public static string ConstructParcelRhinoLayerName(Landuse use)
        {
            return $"AIQ Urban Model::Parcels::{use.Name}";
        }

        /// <summary>
        /// Each direct child of the Parcels layer becomes a land use with that layer's name and
        /// colour. The Guid is new on every call, so ids differ between calls for the same layer.
        /// </summary>
        public static List<Landuse> GetLandusesInDocument(RhinoDoc doc)
        {
            return GetParcelRhinoLayers(doc)
                .Select(x => new Landuse(x.Name, x.Color, Guid.NewGuid()))
                .ToList();
        }

        public static List<Layer> GetParcelRhinoLayers(RhinoDoc doc)
        {
            var parcelLayerParent = "AIQ Urban Model::Parcels";
            var parcelLayerParentIndex = doc.Layers.FindByFullPath(parcelLayerParent, LayerConstants.DefaultLayerIndex);
            if (parcelLayerParentIndex == LayerConstants.DefaultLayerIndex)
            {
                return new List<Layer>();
            }
            return doc.Layers[parcelLayerParentIndex].GetChildren()?.ToList() ?? new List<Layer>();
        }

        internal static void SetLayerColour(RhinoDoc doc, int layerIndex, Color color)
        {
            doc.Layers[layerIndex].Color = color;
        }

        public static void ChangeLayer(this RhinoObject obj, int layerIndex)
        {
            obj.Attributes.LayerIndex = layerIndex;
            obj.CommitChanges();
        }

        /// <summary>
        /// The width is appended with default double formatting, for example 12.5 gives "AIQ Urban
        /// Model::Roads::CL::12.5". TryGetRoadDetailsFromObjectLayer reads it back with
        /// double.TryParse.
        /// </summary>
        internal static string GenerateRoadCLLayer(double width)
        {
            var roadLayerGeneralPath = "AIQ Urban Model::Roads::CL::";
            return roadLayerGeneralPath + width;
        }

        /// <summary>
        /// Recurses into the children before deciding on this layer, so an empty subtree is removed
        /// from the leaves upward. Children are fetched again afterwards, and the layer is deleted
        /// only if none remain and no object sits on it.
        /// </summary>
        internal static void DeleteLayerAndChildrenIfEmpty(RhinoDoc doc, Layer layer)
        {
            var children = layer.GetChildren(false);
            if (children != null && children.Length != 0)
            {
                foreach (var child in children)
                {
                    DeleteLayerAndChildrenIfEmpty(doc, child);
                }
            }
            //re-fetch children after deleting children - internal layers will now be deleted
            var updatedChildren = layer.GetChildren(false);
            var numObjects = doc.Objects.Count(obj => obj.Attributes.LayerIndex == layer.Index);
            if (updatedChildren == null && numObjects == 0)
            {
                doc.Layers.Delete(layer, true);
            }
        }

        internal static void DeleteLayerAndChildren(RhinoDoc doc, string layerName)
        {
            var layerIndex = doc.Layers.FindByFullPath(layerName, LayerConstants.DefaultLayerIndex);
            if (layerIndex != LayerConstants.DefaultLayerIndex)
            {
                DeleteLayerAndChildren(doc, doc.Layers[layerIndex]);
            }
        }

        /// <summary>
        /// Deletes only the objects on the layer and all its descendants; the layers themselves
        /// stay. The object query is copied with ToList before deleting, so the collection isn't
        /// changed while it is being enumerated.
        /// </summary>
        internal static void DeleteLayerAndChildren(RhinoDoc doc, Layer layer)
        {
            var layerIndicesToDelete = new List<int>(1) { layer.Index };
            layer.GetChildren(true)?.ToList().ForEach(lay => layerIndicesToDelete.Add(lay.Index));

            foreach (var obj in doc.Objects.Where(o => layerIndicesToDelete.Contains(o.Attributes.LayerIndex)).ToList())
            {
                doc.Objects.Delete(obj, true, true);
            }
        }

        /// <summary>
        /// Only the path length is checked against the centreline prefix. The characters after that
        /// many positions are parsed as the width, so "AIQ Urban Model::Roads::CL::12.5" gives
        /// 12.5, and a non-numeric tail returns false with width left null.
        /// </summary>
        public static bool TryGetRoadDetailsFromObjectLayer(RhinoObject obj, out double? width)
        {
            width = null;
            var layerFullPath = RhinoDoc.ActiveDoc.Layers[obj.Attributes.LayerIndex].FullPath;
            var roadLayerGeneralPath = "AIQ Urban Model::Roads::CL::";
            if (layerFullPath == null || layerFullPath.Length <= roadLayerGeneralPath.Length)
            {
                return false;
            }

            var widthString = layerFullPath[roadLayerGeneralPath.Length..];
            if (!double.TryParse(widthString, out var w))
            {
                return false;
            }

            width = w;
            return true;
        }
    }
}
