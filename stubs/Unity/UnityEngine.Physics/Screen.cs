// Stand-in for Unity's Screen, Resolution, RefreshRate and QualitySettings: fixed display modes and quality names (engine stand-in written for this project, not Unity's code).
using System.Globalization;

namespace UnityEngine
{
    public struct RefreshRate
    {
        public uint numerator;
        public uint denominator;
        public double value => denominator == 0 ? 0 : (double)numerator / denominator;
        public override string ToString() => value.ToString(CultureInfo.InvariantCulture);
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public RefreshRate refreshRateRatio { get; set; }

        internal static Resolution Of(int width, int height)
            => new Resolution { width = width, height = height, refreshRateRatio = new RefreshRate { numerator = 60, denominator = 1 } };
    }

    public static class Screen
    {
        static readonly Resolution[] modes =
        {
            Resolution.Of(1280, 720), Resolution.Of(1600, 900), Resolution.Of(1920, 1080), Resolution.Of(2560, 1440)
        };

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static Resolution currentResolution => Resolution.Of(width, height);
        public static Resolution[] resolutions => (Resolution[])modes.Clone();

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width <= 0 || height <= 0) return;
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        // Restores the start values of the display and the quality settings (the engine's reset calls it).
        internal static void ResetDisplay()
        {
            width = 1920;
            height = 1080;
            fullScreen = true;
            QualitySettings.ResetQuality();
        }
    }

    public static class QualitySettings
    {
        static readonly string[] levels = { "Low", "Medium", "High", "Ultra" };
        static int current = 2;

        public static string[] names => (string[])levels.Clone();
        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel() => current;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            if (index >= 0 && index < levels.Length) current = index;
        }

        internal static void ResetQuality()
        {
            current = 2;
            vSyncCount = 1;
        }
    }
}
