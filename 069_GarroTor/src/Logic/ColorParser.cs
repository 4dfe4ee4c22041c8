/*
 * Parses "R;G;B" text with each part from 0 to 255 into an opaque color, e.g. "255;128;0" gives
 * alpha 255, red 255, green 128, blue 0; empty text, a part count other than three, or a part such
 * as "256" returns fallbackColor.
 */
using System.Drawing;

namespace GarroTor.Logic
{
    public static class ColorParser {

        public static Color Parse(string str, Color fallbackColor) {
            if (string.IsNullOrEmpty(str)) {
                return fallbackColor;
            }
            byte red, green, blue;
            var strings = str.Split(';');
            if (strings.Length != 3) {
                return fallbackColor;
            }
            if (byte.TryParse(strings[0], out red) && byte.TryParse(strings[1], out green) && byte.TryParse(strings[2], out blue)) {
                return Color.FromArgb(0xFF, red, green, blue);
            }
            return fallbackColor;
        }
    }
}
