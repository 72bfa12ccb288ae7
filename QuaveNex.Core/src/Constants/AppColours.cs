using System.Drawing;

namespace QuaveNex.Core.Constants
{
    public static class AppColours
    {
        /// <summary>
        /// Palette handed out in order, e.g. one colour per road width.
        /// </summary>
        public static IReadOnlyList<Color> StandardColors { get; } = new List<Color>
        {
            Color.SteelBlue, Color.DarkOrange, Color.SeaGreen, Color.Crimson, Color.MediumPurple,
            Color.SaddleBrown, Color.HotPink, Color.Gray, Color.Olive, Color.DarkTurquoise,
        };
    }
}
