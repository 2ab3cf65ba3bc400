using UnityEngine;
using UnityEngine.Audio;

namespace ElteVan.Mimicry.Objects.Rain
{
    /// <summary>
    /// Keeps the rain particles above the main camera; holds the rain's particle system and
    /// sound mixer group for RainController.
    /// </summary>
    public class RainCameraFollow : MonoBehaviour
    {
        // Inspector

        public ParticleSystem RainFallParticleSystem;

        public AudioMixerGroup RainSoundAudioMixer;

        [SerializeField]
        private float height = 15f;

        // Methods

        private void LateUpdate()
        {
            var camera = Camera.main;
            if (camera != null)
            {
                RainFallParticleSystem.transform.position = camera.transform.position + Vector3.up * height;
            }
        }
    }
}
