/*
 * Blinks the last three material slots of a renderer. Toggle enables or disables the component.
 * While enabled, Update gives each slot a random material from off, green, yellow and red every
 * blinkingInterval seconds. Turning it off sets all three slots to green.
 */
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks
{
    public class ServerLampsBlinking : MonoBehaviour
    {
        [SerializeField]
        Renderer lampsRenderer;

        [SerializeField]
        float blinkingInterval = .2f;

        Material[] blinkingMaterials;

        /// <summary>
        /// Starts at 0, so the first change comes once Time.time passes the interval. For example,
        /// with 0.2 and a last change at 10.0, the next change comes on the first frame after 10.2.
        /// </summary>
        float lastBlinking;

        MaterialManager MaterialManager => SceneSingleton<MaterialManager>.Instance;

        public void Toggle(bool active)
        {
            enabled = active;
            if (active == false)
                lampsRenderer.SetLastMaterials(MaterialManager.greenLight,
                    MaterialManager.greenLight,
                    MaterialManager.greenLight);
        }

        void OnEnable()
        {
            // The material set is rebuilt from MaterialManager each time the component is enabled.
            blinkingMaterials = new[] { MaterialManager.offLight, MaterialManager.greenLight,
                MaterialManager.yellowLight, MaterialManager.redLight };
        }

        void Update()
        {
            if (Time.time > lastBlinking + blinkingInterval)
            {
                lastBlinking = Time.time;
                lampsRenderer.SetLastMaterials(blinkingMaterials.Random(),
                    blinkingMaterials.Random(),
                    blinkingMaterials.Random());
            }
        }
    }
}
