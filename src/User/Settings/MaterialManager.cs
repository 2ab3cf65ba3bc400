/*
 * Swaps the shader of every listed material to match the current quality and platform. The update
 * runs once on enable with the stored quality, and again on each QualityChanged event until the
 * component is disabled. QualityShader pairs one quality level with a mobile shader and a
 * standalone shader.
 */
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.User.Settings.Events;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.User.Settings
{
    public class MaterialManager : MonoBehaviour
    {
        [SerializeField]
        private List<Material> materials;
        [SerializeField]
        private QualityShader[] qualityShaders;

        private void OnEnable()
        {
            subscriptions.Add(
                EventBus.Subscribe<QualityChanged>(args => UpdateMaterials(args.quality))
            );
            UpdateMaterials(SettingsManager.Instance.Quality);
        }

        private void UpdateMaterials(Quality quality)
        {
            // Single throws if no entry or more than one entry has this quality, so qualityShaders
            // needs exactly one entry per level that can be selected.
            var qualityShader = qualityShaders.Single(x => x.quality == quality);
            foreach (var material in materials)
            {
                // Standalone takes steamShader; every other platform takes mobileShader.
                material.shader = Singleton<GameManager>.Instance.Platform == Platform.Standalone ? qualityShader.steamShader : qualityShader.mobileShader;
            }
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }

        private readonly Subscriptions subscriptions = new();
    }

    [System.Serializable]
    public class QualityShader
    {
        public Quality quality;
        public Shader mobileShader;
        public Shader steamShader;
    }
}
