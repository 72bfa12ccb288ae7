/*
 * Deletes document objects by id or by instance, and extracts a polyline from an object whose
 * geometry is a curve.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace QuaveNex.UI.Helpers
{
    public static class DocObjectHelpers
    {
        public static void DeleteRhinoObjectsIfPresent(RhinoDoc doc, IEnumerable<Guid> ids)
        {
            // Empty GUIDs are dropped first, and the document is not touched when no ids remain.
            var notEmptyIds = ids.Where(id => id != Guid.Empty).ToArray();
            if (!notEmptyIds.Any())
                return;
            doc.Objects.Delete(notEmptyIds, true);
        }

        public static void DeleteRhinoObjectsIfPresent(RhinoDoc doc, RhinoObject obj)
        {
            doc.Objects.Delete(obj, true);
        }

        public static Polyline? TryExtractPolyline(RhinoObject obj)
        {
            var curve = obj.Geometry as Curve;
            // Returns null both when the geometry is not a curve and when the curve cannot be read
            // as a polyline.
            if (curve != null && curve.TryGetPolyline(out var polyline))
                return polyline;

            return null;
        }
    }
}
