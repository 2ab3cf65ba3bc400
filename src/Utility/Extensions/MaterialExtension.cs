using UnityEngine;

namespace ElteVan.Mimicry.Utility.Extensions
{
    public static class MaterialExtension
    {
        /// <summary>
        /// Scrolls the texture offset along x by delta, wrapping within min..max; a zero range puts
        /// it back at min.
        /// </summary>
        public static void MoveX(this Material material, float min, float max, float delta)
        {
            var offset = material.mainTextureOffset;
            material.mainTextureOffset = new Vector2(Wrap(offset.x + delta, min, max), offset.y);
        }

        public static void MoveY(this Material material, float min, float max, float delta)
        {
            var offset = material.mainTextureOffset;
            material.mainTextureOffset = new Vector2(offset.x, Wrap(offset.y + delta, min, max));
        }

        /// <summary>
        /// Moves the materials' alpha by delta in the given direction between min and max, turning
        /// the direction at either end; a zero range puts it at min.
        /// </summary>
        public static void Pulsate(this Material[] materials, float min, float max, float delta, ref float direction)
        {
            foreach (var material in materials)
            {
                var color = material.color;
                var alpha = Mathf.Clamp(color.a + delta * direction, min, max);
                if (alpha >= max || alpha <= min)
                {
                    direction = alpha >= max ? -1f : 1f;
                }
                material.color = new Color(color.r, color.g, color.b, alpha);
            }
        }

        /// <summary>
        /// Puts the given materials into the renderer's last slots, in order.
        /// </summary>
        public static void SetLastMaterials(this Renderer renderer, params Material[] materials)
        {
            var current = renderer.materials;
            var start = Mathf.Max(0, current.Length - materials.Length);
            for (var i = 0; i < materials.Length && start + i < current.Length; i++)
            {
                current[start + i] = materials[i];
            }
            renderer.materials = current;
        }

        private static float Wrap(float value, float min, float max)
        {
            return max <= min ? min : min + Mathf.Repeat(value - min, max - min);
        }
    }
}
