/*
 * Each time the object is enabled, switches its light on only if the visual-effects setting is on;
 * the setting is not re-read while it stays enabled.
 */
using ElteVan.Mimicry.User.Settings;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Weapons
{
    [RequireComponent(typeof(Light))]
    public class MuzzleFlashLight : MonoBehaviour
    {
        private Light _light;

        private void Awake()
        {
            _light = GetComponent<Light>();
        }

        private void OnEnable()
        {
            _light.enabled = SettingsManager.Instance.VisualEffects;
        }
    }
}
