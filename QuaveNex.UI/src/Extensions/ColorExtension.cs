/*
 * Converts System.Drawing colors into WPF colors, and darkens WPF colors by scaling their red,
 * green and blue channels while keeping alpha unchanged.
 */
using System.Windows.Media;

namespace QuaveNex.UI.Extensions
{
    public static class ColorExtension
    {
        public static System.Windows.Media.Color ToWindowsMediaColor(this System.Drawing.Color color)
        {
            return new System.Windows.Media.Color
            {
                A = color.A,
                R = color.R,
                G = color.G,
                B = color.B
            };
        }

        public static System.Windows.Media.Color Dim(this System.Windows.Media.Color colour, double pctg)
        {
            // Clamp pctg to [0,1] just in case
            pctg = Math.Clamp(pctg, 0, 1);

            // Each channel is multiplied and then truncated by the byte cast, so with pctg 0.5 a
            // channel of 255 becomes 127, and pctg 0 gives black at the original alpha.
            return new System.Windows.Media.Color
            {
                A = colour.A,
                R = (byte)(colour.R * pctg),
                G = (byte)(colour.G * pctg),
                B = (byte)(colour.B * pctg)
            };
        }
    }
}
