// Stand-in for UnityEngine.Texture2D and Sprite (plain stand-in: sizes kept as plain values, nothing is
// uploaded or drawn).
namespace UnityEngine
{
    public class Texture2D : Object
    {
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; }
    }
}
