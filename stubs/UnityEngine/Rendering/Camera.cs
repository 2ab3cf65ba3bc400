// Stand-in for UnityEngine.Camera (plain stand-in: keeps its settings; projections are identity, so a
// point maps to itself).
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static Camera lastMain;

        public static Camera main => lastMain != null && lastMain.isActiveAndEnabled && lastMain.CompareTag("MainCamera")
            ? lastMain
            : lastMain = FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        public float fieldOfView { get; set; } = 60f;
        public float farClipPlane { get; set; } = 1000f;

        public Vector3 WorldToScreenPoint(Vector3 position) => position;

        public Ray ScreenPointToRay(Vector3 position) => new Ray(position, Vector3.forward);
    }
}
