/*
 * Members shared by the OSM feature models: source id and display color.
 */
using System.Drawing;
using BH.oM.Geometry;

namespace QuaveNex.OSM.Models
{
    public interface IOsmObject
    {
        public long? Id { get; init; }
        public Color Color { get; init; }
    }
}
