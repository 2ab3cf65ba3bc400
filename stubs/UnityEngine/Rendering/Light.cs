// Stand-in for the engine's lights and scene render settings (plain stand-in: they keep their values).
using System;

namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public float range { get; set; } = 10f;
        public int cullingMask { get; set; } = -1;
        public LightType type { get; set; } = LightType.Point;
        public LightShadows shadows { get; set; }
    }

    public enum LightType
    {
        Spot,
        Directional,
        Point,
        Area
    }

    public enum LightShadows
    {
        None,
        Hard,
        Soft
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Color ambientLight { get; set; }
    }

    public static class QualitySettings
    {
        private static int level;

        public static string[] names { get; set; } = { "Low", "Medium", "High", "Steam Low", "Steam Medium", "Steam High" };
        public static int vSyncCount { get; set; }
        public static int antiAliasing { get; set; }
        public static float shadowDistance { get; set; } = 40f;

        public static int GetQualityLevel() => level;

        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);

        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = Math.Clamp(index, 0, names.Length - 1);
    }

    public static class LightProbes
    {
        public static event Action needsRetetrahedralization;

        public static void TetrahedralizeAsync()
        {
        }

        public static void Tetrahedralize()
        {
        }
    }
}
