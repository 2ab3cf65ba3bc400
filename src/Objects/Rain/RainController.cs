/*
 * Defines the two rain events and drives the rain particles and sound from them. Awake wraps the
 * rain mixer, applies the stopped state, and subscribes RainChanged to both events. Starting
 * enables emission and sets the volume to maximum at once. Ending disables emission and fades the
 * volume to MIN_VOLUME over soundStopDelay. Reset applies the stopped state again.
 */
using System.Collections;
using UnityEngine;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Audio;

namespace ElteVan.Mimicry.Objects.Rain
{
    public class RainEnded : IEvent
    {
    }

    public class RainStarted : IEvent
    {
    }

    [RequireComponent(typeof(RainCameraFollow))]
    public class RainController : MonoBehaviour, IResettable
    {
        [SerializeField] private float soundStopDelay;

        private readonly Subscriptions subscriptions = new();
        private const float MIN_VOLUME = -80f;
        private const float MAX_VOLUME = 0f;
        private RainCameraFollow rain;
        private MixerWrapper rainMixer;

        private void Awake()
        {
            rain = GetComponent<RainCameraFollow>();
            rainMixer = new MixerWrapper(rain.RainSoundAudioMixer.audioMixer);
            // Applies the stopped state before any event arrives, so emission begins off and the
            // volume fades out.
            RainChanged(false);
            subscriptions
                .Add(EventBus.Subscribe<RainStarted>(() => { RainChanged(true); }))
                .Add(EventBus.Subscribe<RainEnded>(() => { RainChanged(false); }));
        }

        private void RainChanged(bool started)
        {
            var emission = rain.RainFallParticleSystem.emission;
            emission.enabled = started;

            // Cancels a running fade-out, so rain that restarts mid-fade is not turned down
            // afterwards by the old coroutine.
            StopAllCoroutines();
            if (started)
            {
                rainMixer.SetValue("RainVolume", MAX_VOLUME);
            }
            else
            {
                StartCoroutine(StopSound());
            }
        }

        private IEnumerator StopSound()
        {
            float counter = 0f;
            while (counter < soundStopDelay)
            {
                counter += Time.deltaTime;
                // Example: with soundStopDelay 2, after 1 s the volume is Lerp(0, -80, 0.5) = -40.
                rainMixer.SetValue("RainVolume", Mathf.Lerp(MAX_VOLUME, MIN_VOLUME, counter / soundStopDelay));
                yield return null;
            }
            // When soundStopDelay is zero or negative, the loop never runs, and this line alone
            // mutes the rain.
            rainMixer.SetValue("RainVolume", MIN_VOLUME);
        }

        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }

        public void Reset()
        {
            RainChanged(false);
        }
    }
}
