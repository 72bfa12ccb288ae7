/*
 * Finds, creates, locks, recolors and deletes Rhino layers, and moves objects onto them. Layer
 * paths use "::" separators under a QuaveNex root, with one parcel layer per Landuse value and one
 * road centerline layer per width. FindByFullPath returns its fallback argument when no layer
 * matches. Each lookup passes LayerConstants.DefaultLayerIndex as that fallback and then compares
 * the result against it to tell a missing layer from an existing one.
 */
using QuaveNex.Core.Constants;
using QuaveNex.Core.Extensions;
using QuaveNex.UI.Constants;
using Rhino;
using Rhino.DocObjects;
using System.Drawing;
using static QuaveNex.Core.Constants.Enums;

namespace QuaveNex.UI.Helpers
{
    public static class LayerHelpers
    {
        public static int CreateOrGetLayerIndex(RhinoDoc doc, string layerName, Color? layerColor = null)
        {
            layerColor = layerColor == null ? Color.Black : layerColor;
            // When the lookup returns the fallback, AddPath creates the layer from its full path.
            var layerIndex = doc.Layers.FindByFullPath(layerName, LayerConstants.DefaultLayerIndex);

            if (layerIndex == LayerConstants.DefaultLayerIndex)
            {
                layerIndex = doc.Layers.AddPath(layerName);
            }

            // The color is applied to existing layers too, so each call overwrites the layer's
            // color, and it becomes black when no color is given.
            doc.Layers[layerIndex].Color = layerColor.Value;
            return layerIndex;
        }
        public static void ToggleLockLayer(RhinoDoc doc, string layerName, bool lockLayer)
        {
            // A missing layer is left alone rather than created.
            var layerIndex = doc.Layers.FindByFullPath(layerName, LayerConstants.DefaultLayerIndex);

            if (layerIndex != LayerConstants.DefaultLayerIndex)
                doc.Layers[layerIndex].IsLocked = lockLayer;
        }

        public static string GetParcelRhinoLayerName(Landuse use)
        {
            // Layer path uses "::" separators, nesting each land use under QuaveNex then
            // Parcels.
            return $"QuaveNex::Parcels::{use.ToString()}";
        }
        public static List<string> GetParcelRhinoLayerNames()
        {
            // Produces one parcel layer path for each Landuse member.
            return Enum.GetValues<Landuse>().Select(use => GetParcelRhinoLayerName(use)).ToList();
        }
        internal static void SetLayerColour(RhinoDoc doc, int layerIndex, System.Drawing.Color color)
        {
            doc.Layers[layerIndex].Color = color;
        }

        public static void ChangeLayer(RhinoObject obj, int layerIndex)
        {
            obj.Attributes.LayerIndex = layerIndex;
            obj.CommitChanges();
        }

        /// <summary>
        /// Each distinct width gets its own centerline layer, for example 7.5 gives
        /// QuaveNex::Roads::CL::7.5.
        /// </summary>
        internal static string GenerateRoadCLLayer(double width) =>
            $"QuaveNex::Roads::CL::{width}";

        internal static void DeleteLayerAndChildrenIfEmpty(RhinoDoc doc, Layer layer)
        {
            // Children are processed depth-first before their parent, so emptied descendants are
            // removed before the parent is checked.
            var children = layer.GetChildren(false);
            if (children != null && children.Length > 0)
                foreach (var child in children)
                    DeleteLayerAndChildrenIfEmpty(doc, child);

            // Children are read again after the recursion. The parent is deleted only when
            // GetChildren returns null and no object references its index, so a single surviving
            // child or object keeps it in place.
            var childLayers = layer.GetChildren(false);
            var objectCount = doc.Objects.Count(obj => obj.Attributes.LayerIndex == layer.Index);
            if (childLayers == null && objectCount == 0)
                doc.Layers.Delete(layer, quiet: true);
            // else: keep layer because something is still on it
        }

        internal static void DeleteLayerAndChildren(RhinoDoc doc, string layerName)
        {
            var layerIndex = doc.Layers.FindByFullPath(layerName, LayerConstants.DefaultLayerIndex);

            // A path that does not exist is ignored.
            if (layerIndex != LayerConstants.DefaultLayerIndex)
                DeleteLayerAndChildren(doc, doc.Layers[layerIndex]);
        }

        internal static void DeleteLayerAndChildren(RhinoDoc doc, Layer layer)
        {
            // 1. collect every layer index that must disappear
            var layerIndicesToDelete = layer.Index.ObjectToList();
            (layer.GetChildren(true) ?? Array.Empty<Layer>()).ToList()
                                   .ForEach(lay => layerIndicesToDelete.Add(lay.Index));

            // 2. delete all objects that live on any of those layer-indices
            foreach (var obj in doc.Objects
                                 .Where(o => layerIndicesToDelete.Contains(o.Attributes.LayerIndex))
                                 .ToList())
            {
                doc.Objects.Delete(obj,
                                   quiet: true,
                                   true);
            }
        }
    }
}
