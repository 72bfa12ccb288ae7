using QuaveNex.RhinoInterface.Helpers;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Drawing;

namespace QuaveNex.RhinoInterface.RhinoOSM
{
    /// <summary>
    /// Base class to convert Osm objects to a Rhino-based equivalent.
    /// It sets up a target layer and a new set of attributes for Rhino objects,
    /// and implements a common AddToDocument method which adds the object to the document.
    /// </summary>
    public class RhinoOsm
    {
        protected readonly RhinoDoc _doc;
        protected ObjectAttributes _attributes;
        protected GeometryBase _geometry;

        /// <summary>
        /// Subclasses set _geometry and _attributes in their constructors before AddToDocument is
        /// called.
        /// </summary>
        public RhinoOsm(RhinoDoc doc)
        {
            _doc = doc;
        }

        protected void SetObjectAttributes(string layerName, Color color, long? osmId)
        {
            // The color is passed in for the layer, so objects carry no color of their own.
            var layerIndex = LayerHelpers.CreateOrGetLayerIndex(_doc, layerName, color);
            _attributes = new ObjectAttributes
            {
                LayerIndex = layerIndex
            };
            // A missing Id is stored as an empty OsmId string rather than leaving the key unset.
            _attributes.SetUserString("OsmId", osmId?.ToString() ?? string.Empty);
        }

        public Guid AddToDocument()
        {
            // Returns Guid.Empty without touching the document when no geometry was built.
            return _geometry == null ? Guid.Empty : _doc.Objects.Add(_geometry, _attributes);
        }
    }
}
