// Stand-in for the engine's renderers and materials (plain stand-in: they keep the values they are
// given and draw nothing).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] shared = System.Array.Empty<Material>();

        public bool enabled { get; set; } = true;
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public bool receiveShadows { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get => shared.Length > 0 ? shared[0] : null;
            set => shared = new[] { value };
        }

        public Material[] sharedMaterials
        {
            get => (Material[])shared.Clone();
            set => shared = value != null ? (Material[])value.Clone() : System.Array.Empty<Material>();
        }

        public Material material
        {
            get => sharedMaterial;
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get => sharedMaterials;
            set => sharedMaterials = value;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform rootBone { get; set; }
        public Transform[] bones { get; set; } = System.Array.Empty<Transform>();
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] points = System.Array.Empty<Vector3>();

        public int positionCount
        {
            get => points.Length;
            set => System.Array.Resize(ref points, value);
        }

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool useWorldSpace { get; set; } = true;

        public void SetPosition(int index, Vector3 position) => points[index] = position;

        public Vector3 GetPosition(int index) => points[index];

        public void SetPositions(Vector3[] positions) => points = (Vector3[])positions.Clone();
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public bool emitting { get; set; } = true;

        public void Clear()
        {
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = System.Array.Empty<Vector3>();
        public int[] triangles { get; set; } = System.Array.Empty<int>();
        public Bounds bounds { get; set; }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get; set; }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> Ids = new();

        public static Shader Find(string name) => new Shader { name = name };

        public static int PropertyToID(string name)
        {
            if (!Ids.TryGetValue(name, out var id))
            {
                id = Ids.Count + 1;
                Ids[name] = id;
            }
            return id;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, object> values = new();
        private readonly HashSet<string> keywords = new();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            values = new Dictionary<int, object>(source.values);
            keywords = new HashSet<string>(source.keywords);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public bool HasProperty(string property) => values.ContainsKey(Shader.PropertyToID(property));

        public void SetColor(string property, Color value) => values[Shader.PropertyToID(property)] = value;

        public void SetColor(int id, Color value) => values[id] = value;

        public Color GetColor(string property) => GetColor(Shader.PropertyToID(property));

        public Color GetColor(int id) => values.TryGetValue(id, out var value) ? (Color)value : Color.white;

        public void SetFloat(string property, float value) => values[Shader.PropertyToID(property)] = value;

        public void SetFloat(int id, float value) => values[id] = value;

        public float GetFloat(string property) => GetFloat(Shader.PropertyToID(property));

        public float GetFloat(int id) => values.TryGetValue(id, out var value) ? (float)value : 0f;

        public void SetInt(string property, int value) => SetFloat(property, value);

        public void EnableKeyword(string keyword) => keywords.Add(keyword);

        public void DisableKeyword(string keyword) => keywords.Remove(keyword);

        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<int, object> values = new();

        public void SetColor(string property, Color value) => values[Shader.PropertyToID(property)] = value;

        public void SetFloat(string property, float value) => values[Shader.PropertyToID(property)] = value;

        public void Clear() => values.Clear();
    }
}
