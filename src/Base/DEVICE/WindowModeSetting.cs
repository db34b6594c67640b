/*
 * Switches the desktop window between full screen and windowed mode, and handles window sizes as
 * "width * height" text. Full screen uses the screen resolution with the largest area. Windowed
 * sizes are parsed from text, clamped to the screen, or listed for choosing. Format and TryParse
 * share one text form, so every listed or clamped size parses back.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Base.DEVICE
{
    /// <summary>
    /// Window mode on desktop: sizes are kept as text in the "width * height" form of the
    /// "Display/WindowSize" setting; full screen uses the largest resolution the screen offers.
    /// </summary>
    public static class WindowModeSetting
    {
        public static void SetWindowMode(bool windowMode)
        {
            if (windowMode)
            {
                // Only leaves full screen; the window keeps the size the engine gives it, and a
                // chosen size is applied separately through SetWindowModeResolution.
                Screen.fullScreen = false;
            }
            else
            {
                Resolution largest = GetLargestResolution();
                Screen.SetResolution(largest.width, largest.height, true);
            }
        }

        public static void SetWindowModeResolution(string resolution)
        {
            int width;
            int height;
            // Text that does not parse leaves the screen unchanged.
            if (TryParse(resolution, out width, out height))
            {
                Screen.SetResolution(width, height, false);
            }
        }

        /// <summary>
        /// Cuts a size down to the largest resolution of the screen; text that is not a size gives
        /// that largest resolution.
        /// </summary>
        public static string ClampResolutionToScreen(string resolution)
        {
            Resolution largest = GetLargestResolution();
            int width;
            int height;
            if (!TryParse(resolution, out width, out height))
            {
                return Format(largest.width, largest.height);
            }
            // Each side is cut on its own: "2560 * 1440" on a 1920 x 1080 screen gives "1920 *
            // 1080", and "1280 * 2000" gives "1280 * 1080".
            return Format(Mathf.Min(width, largest.width), Mathf.Min(height, largest.height));
        }

        public static List<string> GetAvailableWindowSize()
        {
            List<string> sizes = new List<string>();
            foreach (Resolution resolution in Screen.resolutions)
            {
                string size = Format(resolution.width, resolution.height);
                // Entries that differ only in refresh rate give the same text, so each size is
                // listed once, in the engine's order.
                if (!sizes.Contains(size))
                {
                    sizes.Add(size);
                }
            }
            return sizes;
        }

        private static Resolution GetLargestResolution()
        {
            // Starts from the current resolution, so an empty list still gives a size; when two
            // areas tie, the one found first is kept.
            Resolution largest = Screen.currentResolution;
            foreach (Resolution resolution in Screen.resolutions)
            {
                if (resolution.width * resolution.height > largest.width * largest.height)
                {
                    largest = resolution;
                }
            }
            return largest;
        }

        private static string Format(int width, int height)
        {
            return string.Format("{0} * {1}", width, height);
        }

        private static bool TryParse(string resolution, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (string.IsNullOrEmpty(resolution))
            {
                return false;
            }
            string[] parts = resolution.Split('*');
            // Spaces around the star are optional, so "1920*1080" also parses; any other
            // separator, or more than one star, fails.
            return parts.Length == 2 && int.TryParse(parts[0].Trim(), out width) && int.TryParse(parts[1].Trim(), out height);
        }
    }
}
