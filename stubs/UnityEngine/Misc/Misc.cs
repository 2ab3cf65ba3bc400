// Stand-in for small parts of namespace UnityEngine and its attribute namespaces (plain stand-in: a
// desktop device; attributes are markers).
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel => "Host";
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
        public static int systemMemorySize => 8192;
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.OpenGLCore;
    }
}

namespace UnityEngine.Serialization
{
    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : System.Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
            this.oldName = oldName;
        }

        public string oldName { get; }
    }
}

namespace UnityEngine.Scripting
{
    public sealed class PreserveAttribute : System.Attribute
    {
    }
}

namespace UnityEngine.Assertions
{
    // Only imported by src/; the namespace needs a type to exist.
    public static class Assert
    {
    }
}

namespace UnityEngine.UIElements
{
    // Only imported by src/; the namespace needs a type to exist.
    public class VisualElement
    {
    }
}
