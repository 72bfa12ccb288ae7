/*
 * Carries a land use's name, colour and id, and converts itself into a Models.Landuse.
 */
using System.Drawing;

namespace QuaveNex.Core.Pipeline.CreationData
{
    /// <summary>
    /// Data record for landuse parameters
    /// </summary>
    public class LanduseData(string name, Color color, Guid id)
    {
        public string Name = name;
        public Color Color = color;
        public Guid Id = id;

        /// <summary>
        /// The packed integer is read as alpha, red, green, blue, from the high byte down.
        /// </summary>
        public LanduseData(string name, int argbColor, Guid id) : this(name, Color.FromArgb(argbColor), id)
        {
        }

        public Models.Landuse ToLanduse()
        {
            return new Models.Landuse(Name, Color, Id);
        }
    }
}
