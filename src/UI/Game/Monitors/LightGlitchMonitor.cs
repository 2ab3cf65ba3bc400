/*
 * Plays a flickering light effect with sound while a light glitch is active. A LightGlitchChanged
 * event sets isActive and, when no glitch loop is running, starts one. The loop waits a random
 * time, sets random alphas on the image at short random pauses, and then starts a separate fade
 * back to hidden. Death of the local player clears isActive, so the loop ends after its current
 * wait. Reset stops every coroutine and hides the image.
 */
using System.Collections;
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Objects;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.UI;
using PhotonPlayer = Photon.Realtime.Player;
using Random = UnityEngine.Random;

namespace ElteVan.Mimicry.UI.Game.Monitors
{
    public class LightGlitchMonitor : MonoBehaviour, IResettable
    {
        [SerializeField] private float minPause = 0.01f;
        [SerializeField] private float maxPause = 0.1f;
        [Range(0.0f, 30.0f)]
        [SerializeField] private float minGlitchTime = 10.0f;
        [Range(0.0f, 30.0f)]
        [SerializeField] private float maxGlitchTime = 30.0f;
        [Range(0.0f, 1.0f)]
        [SerializeField] private float minLight = 0.65f;
        [Range(0.0f, 1.0f)]
        [SerializeField] private float maxLight = 0.95f;
        [SerializeField] private float speed = 3.0f;
        private readonly Subscriptions subscriptions = new Subscriptions();

        private Image image;
        private AudioSource audioSource;
        private bool isActive;
        /// <summary>
        /// Guards against a second loop: it is false from the loop's start until the loop exits or
        /// Reset runs.
        /// </summary>
        private bool canUse = true;

        private void Awake()
        {
            image = GetComponent<Image>();
            image.enabled = false;
            audioSource = GetComponent<AudioSource>();
            subscriptions.Add(EventBus.Subscribe<LightGlitchChanged>(args => OnLightGlitchChanged( args.active )))
                         .Add(EventBus.Subscribe<CharacterDead>(args => OnCharacterDead(args.character)));
        }

        private void OnLightGlitchChanged(bool active)
        {
            isActive = active;
            if (canUse)
            {
                StartCoroutine(LightIsGlitching());
            }
        }

        private void OnCharacterDead(SpawnedCharacter character)
        {
            if (character.IsLocalPlayer)
            {
                isActive = false;
            }
        }

        private IEnumerator LightIsGlitching()
        {
            canUse = false;
            yield return new WaitForSeconds(1.0f);
            while (isActive)
            {
                // isActive is checked again after the random wait, since the glitch may have ended
                // during it.
                yield return new WaitForSeconds( Random.Range( minGlitchTime, maxGlitchTime ) );
                if (isActive)
                {
                    image.enabled = true;
                    audioSource.Play();
                    // The step is fixed from the frame time when the burst starts, and
                    // Random.Range with ints returns 1 or 2. Example: speed 3, frame time 0.02 and
                    // factor 1 give a step of 0.06, which is about 17 flickers.
                    float step = speed * Random.Range(1,3) * Time.deltaTime;
                    float progress = 0.0f;

                    while (progress <= 1.0f )
                    {
                        progress += step;
                        image.color = image.color.SetAlphaChannel( Random.Range( minLight, maxLight ) );

                        yield return new WaitForSeconds(Random.Range(minPause, maxPause));

                    }

                    // The fade runs as its own coroutine, so the loop goes straight on to its next
                    // random wait.
                    StartCoroutine(LightBecomeNormal());
                }
            }
            canUse = true;
        }

        private IEnumerator LightBecomeNormal()
        {
            audioSource.Stop();
            var alpha = 1.0f;

            // Alpha drops by 0.2 per frame from 1, so the image fades out over about five frames
            // before it is disabled.
            while (alpha >= 0.0f)
            {
                alpha -= 0.2f;
                image.color = image.color.SetAlphaChannel(alpha);
                yield return null;
            }

            image.enabled = false;
        }

        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }

        public void Reset()
        {
            StopAllCoroutines();
            image.enabled = false;
            audioSource.Stop();
            canUse = true;
        }
    }
}
