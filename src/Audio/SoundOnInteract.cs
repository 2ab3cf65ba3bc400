/*
 * Plays clips on this object's AudioSource as its interactable moves through actions reported on
 * the event bus. Every instance receives every InteractableActionPerformed and ignores the ones
 * for other objects. Use plays the start clip and then, if no other action arrived meanwhile,
 * loops the progress clip. Complete and Cancel stop playback and play the finish or interrupt
 * clip, and Reset only stops. The component also runs in edit mode, subscribing in OnEnable and
 * unsubscribing in OnDisable.
 */
using System;
using ElteVan.Mimicry.Objects.Interactive;
using ElteVan.Mimicry.Objects.Interactive.Events;
using ElteVan.Mimicry.Objects.Interactive.Tasks;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.Audio
{
    [RequireComponent(typeof(MasterInteractable))]
    [RequireComponent(typeof(AudioSource))]
    [ExecuteAlways]
    public class SoundOnInteract : MonoBehaviour
    {
        [SerializeField]
        private AudioClip startClip;
        [SerializeField]
        private AudioClip progressClip;
        [SerializeField]
        private AudioClip finishClip;
        [SerializeField]
        private AudioClip interruptClip;

        private AudioSource audioSource;

        private ISubscription onInteractableActionPerformedSubscription;

        private InteractableAction currentAction;

        private void OnEnable()
        {
            // Fetched on each enable. Clearing playOnAwake keeps the source silent until an action
            // plays a clip.
            audioSource = GetComponent<AudioSource>();
            audioSource.playOnAwake = false;

            onInteractableActionPerformedSubscription =
                Mimicry.Utility.Events.EventBus.Subscribe<InteractableActionPerformed>(OnInteractableActionPerformed);
        }

        private async void OnInteractableActionPerformed(InteractableActionPerformed e)
        {
            // The bus is global, so this filter stops one object's actions from triggering sounds
            // on other objects.
            if (e.interactable.gameObject != gameObject)
            {
                return;
            }

            // Stored in a field so the awaiting Use branch can see whether a later action has
            // replaced it.
            currentAction = e.action;

            switch (currentAction)
            {
                case InteractableAction.Use:
                    audioSource.PlayIfExists(startClip);
                    
                    // While this awaits, a Complete, Cancel or Reset can arrive and overwrite
                    // currentAction.
                    await audioSource.WaitForEnd(this);
                    // Without this check, a Use followed quickly by Cancel would start the
                    // progress loop after the interaction had ended. In that case currentAction is
                    // now Cancel, so no loop starts.
                    if (currentAction == InteractableAction.Use)
                    {
                        audioSource.PlayIfExists(progressClip, loop: true);
                    }

                    break;
                case InteractableAction.Complete:
                    // Stopping first cuts off a start clip or looping progress clip before the
                    // one-shot clip plays.
                    audioSource.Stop();

                    audioSource.PlayIfExists(finishClip);
                    break;
                case InteractableAction.Cancel:
                    audioSource.Stop();

                    audioSource.PlayIfExists(interruptClip);
                    break;
                case InteractableAction.Reset:
                    audioSource.Stop();
                    break;
                default:
                    // An action value with no case here throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void OnDisable()
        {
            onInteractableActionPerformedSubscription.Unsubscribe();
        }
    }
}
