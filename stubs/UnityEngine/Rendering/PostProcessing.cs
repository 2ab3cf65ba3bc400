// Stand-in for UnityEngine.Rendering and the post-processing stack (plain stand-in: components keep
// their values; nothing is rendered).
namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType
    {
        Direct3D11 = 2,
        OpenGLES2 = 8,
        OpenGLES3 = 11,
        Metal = 16,
        OpenGLCore = 17,
        Vulkan = 21
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessLayer : MonoBehaviour
    {
    }

    public sealed class PostProcessVolume : MonoBehaviour
    {
    }
}
