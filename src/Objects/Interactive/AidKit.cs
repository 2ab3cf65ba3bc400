/*
 * Heals a character to full health after a timed treatment that the local player can cancel.
 * Interact checks health first: at full health it shows a message, plays a sound and completes at
 * once; otherwise it starts HealRoutine. HealRoutine freezes movement through StopMovement,
 * switches the UI state and runs FillSlider to fill two progress bars over healDuration. It then
 * waits until the interaction stops being busy, the local player dies or is stunned, or the time
 * runs out. It heals only if the interaction is still busy and the player is not stunned, and it
 * completes the interaction in every case.
 */
using ElteVan.Mimicry.Character;
using ElteVan.Mimicry.Character.Abilities;
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Objects.Interactive.Tasks;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.UI.Game.Messages;
using ElteVan.Mimicry.UI.Input;
using ElteVan.Mimicry.UI.Input.State;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using I2.Loc;
using Opsive.Shared.Game;
using Opsive.UltimateCharacterController.Audio;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Traits;
using Photon.Pun;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.Objects.Interactive
{
    [RequireComponent(typeof(PhotonView))]
    public class AidKit : MasterInteractable, IInteractableTarget
    {
        [SerializeField] private float healDuration = 3;
        [SerializeField] private Slider slider;
        [SerializeField] private Slider sliderSteam;
        [SerializeField] private LocalizedString fullHealthMessage;
        [SerializeField] private AudioClipSet fullHealthAudio;

        private Coroutine fillSliderRoutine;
        /// <summary>
        /// Starts false for each heal and turns true inside HealRoutine, so Update ignores the
        /// cancel button during the first 0.1 s of a treatment.
        /// </summary>
        private bool canCancel;

        private void Update()
        {
            if (canCancel)
            {
                if (RewiredController.GetButtonDown("CancelTreatment"))
                {
                    // Only the client whose local character id matches CurrentPlayerId can cancel;
                    // other clients pressing the button have no effect.
                    if (LocalCharacter != null && LocalCharacter.Id == CurrentPlayerId)
                    {
                        FinishInteraction(InteractableAction.Cancel);
                    }
                }
            }
        }

        bool IInteractableTarget.CanInteract(GameObject character)
        {
            // Availability depends only on the component's enabled flag, not on the character
            // passed in.
            return enabled;
        }

        void IInteractableTarget.Interact(GameObject character)
        {
            MimicryHealth health = character.GetCachedComponent<MimicryHealth>();
            if (health.HealthAttribute.Value < health.HealthAttribute.MaxValue)
            {
                // Cleared before the coroutine starts, so the cancel button stays inactive until
                // the routine's short delay has passed.
                canCancel = false;
                StartCoroutine(HealRoutine(character, health));
            }
            else
            {
                SceneSingleton<MessageManager>.Instance.ShowCommonMessage(fullHealthMessage.mTerm);
                fullHealthAudio.PlayAudioClip(null);
                FinishInteraction(InteractableAction.Complete);
            }
        }

        private IEnumerator HealRoutine(GameObject character, MimicryHealth health)
        {
            yield return new WaitForSeconds(0.1f);
            canCancel = true;
            UltimateCharacterLocomotion characterLocomotion = character.GetCachedComponent<UltimateCharacterLocomotion>();
            StopMovement stopMovement = characterLocomotion.GetAbility<StopMovement>();
            stopMovement.StartAbility();
            SceneSingleton<StateUIManager>.Instance.SetState(StateUI.AidKitTreatment);
            fillSliderRoutine = StartCoroutine(FillSlider());

            float timeout = Time.time + healDuration;
            // Example: with healDuration 3 and Time.time 10 at this point, timeout is 13, so the
            // wait ends by then even if nothing else stops it.
            yield return new WaitWhile(() => IsBusy && LocalCharacter.Player.IsAlive() && !LocalCharacter.Player.IsStunned() && Time.time < timeout);

            // The bars are stopped even when the wait ends early, so they do not keep filling
            // after a cancel, a death or a stun.
            if (fillSliderRoutine != null)
            {
                StopCoroutine(fillSliderRoutine);
            }

            if (LocalCharacter.Player.IsAlive())
            {
                // A cancelled interaction (no longer busy) or a stunned player skips the heal, but
                // movement and the game UI are still restored below.
                if (IsBusy)
                {
                    if (!LocalCharacter.Player.IsStunned())
                    {
                        health.HealToMaxValue();
                        EventBus.Dispatch(new AidStationUsed(LocalCharacter.Player));
                    }
                }

                stopMovement.StopAbility();
                SceneSingleton<StateUIManager>.Instance.SetState(StateUI.Game);
            }

            // Completion is reported on every path, including death, where movement and UI state
            // are left unchanged.
            FinishInteraction(InteractableAction.Complete);
        }

        private IEnumerator FillSlider()
        {
            float counter = 0;
            slider.value = 0;
            sliderSteam.value = 0;
            while (counter < healDuration)
            {
                counter += Time.deltaTime;
                // Example: with healDuration 3, after 1.5 s both bars read 0.5; the loop ends once
                // the counter reaches the duration.
                slider.value = counter / healDuration;
                sliderSteam.value = counter / healDuration;
                yield return null;
            }
        }
    }
}
