// Stand-in for the engine's lights, scene render settings and quality levels (plain stand-in: they
// keep their values).

namespace UnityEngine
{
    public class Light : Behaviour
    {
        public int cullingMask { get; set; } = -1;
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
    }

    public static class QualitySettings
    {
        private static int level;

        // The project's quality levels: one "Steam <Quality>" level per Quality value (see QualityManager).
        public static string[] names => new[] { "Steam Low", "Steam Medium", "Steam High", "Steam Ultra" };

        public static int GetQualityLevel() => level;

        public static void SetQualityLevel(int index) => level = index >= 0 && index < names.Length ? index : level;
    }

    public static class LightProbes
    {
        public static event System.Action needsRetetrahedralization;

        public static void TetrahedralizeAsync()
        {
        }
    }
}
