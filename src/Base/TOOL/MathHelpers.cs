using System;
using System.Globalization;
using UnityEngine;

namespace Base.TOOL
{
    public static class MathHelpers
    {
        /// <summary>
        /// The angle in degrees that turns from onto to, counter-clockwise positive (-180 to 180).
        /// </summary>
        public static float AngleSigned(Vector2 from, Vector2 to)
        {
            float cross = from.x * to.y - from.y * to.x;
            float dot = from.x * to.x + from.y * to.y;
            return (float)(Math.Atan2(cross, dot) * 180.0 / Math.PI);
        }

        /// <summary>
        /// "#RRGGBB" or "#RRGGBBAA" (the # may be left out) to a colour; anything else is white.
        /// </summary>
        public static Color String2Color(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return Color.white;
            }
            string hex = str.Trim().TrimStart('#');
            uint value;
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
            {
                return Color.white;
            }
            if (hex.Length == 6)
            {
                value = (value << 8) | 0xFF;
            }
            return new Color(((value >> 24) & 0xFF) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
        }
    }
}
