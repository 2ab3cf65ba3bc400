// Stand-in for the engine's renderers, materials and shaders (plain stand-in: they keep the values
// they are given and draw nothing).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] shared = System.Array.Empty<Material>();

        public bool enabled { get; set; } = true;

        public Material[] sharedMaterials
        {
            get => (Material[])shared.Clone();
            set => shared = value != null ? (Material[])value.Clone() : System.Array.Empty<Material>();
        }

        public Material[] materials
        {
            // Hands back a copy of the shared array in this stub, unlike Unity, which gives this
            // renderer its own material instances the first time it is read.
            get => sharedMaterials;
            set => sharedMaterials = value;
        }

        public Material material
        {
            get => shared.Length > 0 ? shared[0] : null;
            set => shared = new[] { value };
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] points = System.Array.Empty<Vector3>();

        public int positionCount
        {
            get => points.Length;
            set => System.Array.Resize(ref points, value);
        }

        public void SetPosition(int index, Vector3 position) => points[index] = position;
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new();

        public Shader shader { get; set; }
        public Vector2 mainTextureOffset { get; set; }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public void SetColor(string property, Color value) => colors[property] = value;

        public Color GetColor(string property) => colors.TryGetValue(property, out var value) ? value : Color.white;
    }
}
