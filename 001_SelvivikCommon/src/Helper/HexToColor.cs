/*
 * Turns an eight-digit hex string in AARRGGBB order, with or without a leading #, into a WPF
 * Color.
 */
using System;
using System.Windows.Media;

namespace Selvivik.Common.Helper
{
    public class HexToColor
    {
        // the hex color is read in the order [alpha][red][green][blue]
        public static Color GetColorFromHexString(string colorString)
        {
            if (colorString.StartsWith("#"))
                colorString = colorString.Substring(1);

            // "#80FF0000" gives alpha 128, red 255, green 0, blue 0. Fewer than eight digits make
            // Substring throw.
            byte a = Convert.ToByte(colorString.Substring(0, 2), 16); // alpha
            byte r = Convert.ToByte(colorString.Substring(2, 2), 16); // Red
            byte g = Convert.ToByte(colorString.Substring(4, 2), 16); // Green
            byte b = Convert.ToByte(colorString.Substring(6, 2), 16); // Blue
            return Color.FromArgb(a, r, g, b);
        }
    }
}
