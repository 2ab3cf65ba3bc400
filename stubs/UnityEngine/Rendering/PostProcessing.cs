// Stand-in for UnityEngine.Rendering and the post-processing stack (plain stand-in: components keep
// their values; nothing is rendered).
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }

    public enum GraphicsDeviceType
    {
        OpenGLES2 = 8,
        OpenGLES3 = 11,
        Metal = 16,
        OpenGLCore = 17,
        Direct3D11 = 2,
        Direct3D12 = 18,
        Vulkan = 21,
        Null = 4
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessLayer : MonoBehaviour
    {
    }

    public sealed class PostProcessVolume : MonoBehaviour
    {
        public bool isGlobal { get; set; }
        public float weight { get; set; } = 1f;
        public float priority { get; set; }
    }
}
