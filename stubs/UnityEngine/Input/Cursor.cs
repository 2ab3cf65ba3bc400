// Stand-in for UnityEngine.Cursor (plain stand-in: keeps the visibility and lock state it is given).
namespace UnityEngine
{
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }
}
