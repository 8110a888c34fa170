/*
 * Parses a "#RRGGBB" string into an opaque Color.
 */
using System.Globalization;
using UnityEngine;

namespace Helpers
{
    public static class ColorHelper
    {
        /// <summary>
        /// Example: "#FF8000" gives r 1, g 128/255 (about 0.502) and b 0, with alpha 1. Any other
        /// length, or a missing '#', returns black, and a non-hex digit makes int.Parse throw.
        /// </summary>
        public static Color HexToColor(string s)
        {
            Color c = new Color(0, 0, 0);
            if ((7 == s.Length) && ("#" == s.Substring(0, 1)))
            {
                string strRedVal = s.Substring(1, 2);
                string strGreenVal = s.Substring(3, 2);
                string strBlueVal = s.Substring(5, 2);
                int iRedVal = int.Parse(strRedVal, NumberStyles.HexNumber);
                int iGreenVal = int.Parse(strGreenVal, NumberStyles.HexNumber);
                int iBlueVal = int.Parse(strBlueVal, NumberStyles.HexNumber);
                c.r = iRedVal / 255.0f;
                c.g = iGreenVal / 255.0f;
                c.b = iBlueVal / 255.0f;
            }
            return c;
        }
    }
}
