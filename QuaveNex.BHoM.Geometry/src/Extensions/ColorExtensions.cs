using System.Drawing;

namespace AIQ.Primitives.Extensions
{
    public static class ColorExtensions
    {
        /// <summary>
        /// Alpha replaces the existing one and must be within 0 to 255, or FromArgb throws.
        /// </summary>
        public static Color SetTransparency(this Color color, int alpha)
        {
            return Color.FromArgb(alpha, color.R, color.G, color.B);
        }

        /// <summary>
        /// A ratio is clamped to 0..1 first, so 0 keeps the colour and 1 gives black; e.g. 0.25
        /// turns red 200 into 150.
        /// </summary>
        public static Color Darken(this Color color, double ratio)
        {
            ratio = 1 - Math.Clamp(ratio, 0, 1);
            // Clamping to 255 before truncating keeps each channel within 0 to 255 for FromArgb.
            int red = (int)Math.Clamp(color.R * ratio, 0.001, 255);
            int green = (int)Math.Clamp(color.G * ratio, 0.001, 255);
            int blue = (int)Math.Clamp(color.B * ratio, 0.001, 255);

            return Color.FromArgb(color.A, red, green, blue);
        }

        /// <summary>
        /// The same colour made opaque.
        /// </summary>
        public static Color ToRGB(this Color color) => Color.FromArgb(color.R, color.G, color.B);

        /// <summary>
        /// Channel-wise mean (alpha included); an empty list gives Color.Empty.
        /// </summary>
        public static Color Average(this IEnumerable<Color> colors)
        {
            var list = colors.ToList();
            if (list.Count == 0)
                return Color.Empty;
            return Color.FromArgb((int)Math.Round(list.Average(c => c.A)), (int)Math.Round(list.Average(c => c.R)),
                (int)Math.Round(list.Average(c => c.G)), (int)Math.Round(list.Average(c => c.B)));
        }
    }
}
