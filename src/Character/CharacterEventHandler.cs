/*
 * Forwards gameplay input changes from the global EventBus to Opsive's per-object event system for
 * this character. Only the event aimed at this GameObject on the owning client is forwarded. When
 * input is turned off, the Aim ability is also stopped.
 */
using ElteVan.Mimicry.Character.Abilities;
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using Opsive.Shared.Events;
using Opsive.UltimateCharacterController.Character;
using UnityEngine;

namespace ElteVan.Mimicry.Character
{
    /// <summary>
    /// Добавить в Character объект, на котором нужно прослушивать события
    /// </summary>
    [RequireComponent(typeof(UltimateCharacterLocomotion))]
    public class CharacterEventHandler : global::Photon.Pun.MonoBehaviourPun
    {
        private readonly Subscriptions subscriptions = new ();
        private UltimateCharacterLocomotion characterLocomotion;
        
        private void Awake()
        {
            characterLocomotion = GetComponent<UltimateCharacterLocomotion>();
            // The subscription lives in Subscriptions and is released in OnDestroy.
            subscriptions.Add(EventBus.Subscribe<GameplayInputChanged>(OnGameplayInputChanged));
        }

        private void OnGameplayInputChanged(GameplayInputChanged args)
        {
            // Every character receives each bus event, so it is filtered to this object and to its
            // owner.
            if (gameObject == args.character && photonView.IsMine) 
            {
                // Listeners registered on this GameObject for "OnEnableGameplayInput" receive the
                // new input state.
                EventHandler.ExecuteEvent(gameObject, "OnEnableGameplayInput", args.active);
                
                // turn off the current ability because the aim action is press is being used as a toggle.
                if (!args.active) 
                {
                    // The Aim ability is looked up at the time of the event.
                    var aim = characterLocomotion.GetAbility<Opsive.UltimateCharacterController.Character.Abilities.Items.Aim>();
                    characterLocomotion.TryStopAbility(aim, true);
                }
            }
        }
        
        private void OnDestroy()
        {
            // Unsubscribing prevents the static bus from calling into a destroyed object.
            subscriptions.UnsubscribeAll();
        }
    }
}
