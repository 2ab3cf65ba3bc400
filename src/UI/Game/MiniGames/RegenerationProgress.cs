/*
 * Shows a two-slider progress bar while the local character is stunned. A StunningChanged event
 * that turns stunning on caches the local character's Stunning ability, activates the object and
 * starts two coroutines. One coroutine advances a local counter and the ability's StunningCounter
 * each frame and maps both onto the sliders against the time left until StunningEndTime. The other
 * periodically eases the local counter toward StunningCounter. Stunning ending, the local player's
 * death or the round finishing all call Reset, which deactivates the object and so stops both
 * coroutines.
 */
using System;
using ElteVan.Mimicry.Character.Abilities;
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game.Phases.Events;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Objects;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Game.MiniGames
{
    public class RegenerationProgress : MonoBehaviour, IResettable
    {
        [SerializeField] private Slider generalSlider;
        [SerializeField] private Slider boostSlider;
        [SerializeField] private float updateProgressDelay;
        private readonly Subscriptions subscriptions = new Subscriptions();

        private Stunning stunningAbility;
        private float counter;

        private void Awake()
        {
            subscriptions.Add(EventBus.Subscribe<StunningChanged>(args => OnStunningChanged(args.active)))
                         .Add(EventBus.Subscribe<CharacterDead>(args => OnCharacterDead(args.character)))
                         .Add(EventBus.Subscribe<RoundFinished>(args => OnRoundFinished()));

            Reset();
        }

        private void OnStunningChanged(bool active)
        {
            if (active)
            {
                SpawnedCharacter character = SpawnManager.Instance.GetLocalCharacter();
                if (character == null) return;
                
                stunningAbility = character.CharacterLocomotion.GetAbility<Stunning>();

                gameObject.SetActive(true);
                // If a parent is inactive, the object stays inactive in the hierarchy and Unity
                // cannot run coroutines on it, so the progress is skipped.
                if (!gameObject.activeInHierarchy) return;
                
                StartCoroutine(StartProgress());
                StartCoroutine(UpdateCounter());
            }
            else
            {
                Reset();
            }
        }

        private void OnCharacterDead(SpawnedCharacter character)
        {
            if (character.IsLocalPlayer)
            {
                Reset();
            }
        }

        private void OnRoundFinished()
        {
            Reset();
        }

        private IEnumerator StartProgress()
        {
            // Duration is the stun time left when this starts; if it is zero or less the loop is
            // skipped and the general slider jumps to full.
            float duration = stunningAbility.StunningEndTime - Time.time;
            counter = 0f;
            generalSlider.value = 0f;
            boostSlider.value = 0f;

            while (counter < duration)
            {
                counter += Time.deltaTime;
                // Both counters advance by frame time, so the boost slider leads the general one
                // by whatever gap the two counters already have. Example: duration 4, counter 1
                // and StunningCounter 2 give sliders 0.25 and 0.5.
                stunningAbility.StunningCounter += Time.deltaTime;
                generalSlider.value = counter / duration;
                boostSlider.value = stunningAbility.StunningCounter / duration;

                yield return null;
            }

            generalSlider.value = 1f;
        }

        private IEnumerator UpdateCounter()
        {
            while (true)
            {
                // When the counters drift more than 0.1 apart, counter is lerped to
                // StunningCounter over 0.2 s, which pulls the general slider up to the boost one;
                // between checks it waits updateProgressDelay.
                if (Math.Abs(counter - stunningAbility.StunningCounter) > 0.1f)
                {
                    float duration = 0.2f;
                    float timer = 0f;
                    float startCounter = counter;

                    while (timer < duration)
                    {
                        timer += Time.deltaTime;
                        counter = Mathf.Lerp(startCounter, stunningAbility.StunningCounter, timer / duration);
                        yield return null;
                    }

                    counter = stunningAbility.StunningCounter;
                }

                yield return new WaitForSeconds(updateProgressDelay);
            }
        }

        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }

        public void Reset()
        {
            gameObject.SetActive(false);
        }
    }
}
