using System;
using UnityEngine;

namespace ElteVan.Mimicry
{
    /// <summary>
    /// Puts a material into one slot of a renderer (a lamp or a screen).
    /// </summary>
    [Serializable]
    public class MaterialSetter
    {
        [SerializeField]
        private Renderer renderer;

        [SerializeField]
        private int materialIndex;

        public bool HasRenderer()
        {
            return renderer != null;
        }

        public void SetMaterial(Material material)
        {
            var materials = renderer.sharedMaterials;
            if (materialIndex >= materials.Length)
            {
                Array.Resize(ref materials, materialIndex + 1);
            }

            materials[materialIndex] = material;
            renderer.sharedMaterials = materials;
        }
    }
}
