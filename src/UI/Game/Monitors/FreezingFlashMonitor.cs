/*
 * Drives a flash image's alpha from the local player's freezing level. A FreezingChanged event for
 * the local character caches its Freezing ability, and from then on Update maps the current value
 * against the maximum onto the image alpha every frame. The local player's death or the end of the
 * round clears the cached ability and hides the flash, so Update does nothing until the next
 * FreezingChanged.
 */
using ElteVan.Mimicry.Character.Abilities;
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game.Phases.Events;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Objects;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Game.Monitors
{
    public class FreezingFlashMonitor : MonoBehaviour, IResettable
    {
        [SerializeField] private Image flashImage;
        private readonly Subscriptions subscriptions = new Subscriptions();

        private Freezing freezing;

        private void Awake()
        {
            flashImage.color = flashImage.color.SetAlphaChannel(0f);
            subscriptions.Add(EventBus.Subscribe<FreezingChanged>(OnFreezingChanged))
                         .Add(EventBus.Subscribe<CharacterDead>(args => OnCharacterDead(args.character)))
                         .Add(EventBus.Subscribe<RoundFinished>(args => OnRoundFinished()));
        }

        private void OnFreezingChanged(FreezingChanged args)
        {
            SpawnedCharacter spawnedCharacter = SpawnManager.Instance.GetCharacter(args.character);
            if (!spawnedCharacter.IsLocalPlayer)
                return;

            freezing = spawnedCharacter.CharacterLocomotion.GetAbility<Freezing>();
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

        private void Update()
        {
            if (freezing == null)
                return;

            if (freezing.FreezingCurrentValue <= 0f)
                flashImage.color = flashImage.color.SetAlphaChannel(0f);
            else if (freezing.FreezingCurrentValue >= freezing.FreezingMaxValue)
                flashImage.color = flashImage.color.SetAlphaChannel(1f);
            else
            {
                // The square root makes the flash grow fast at low freezing: 25 of 100 gives 0.25
                // and an alpha of 0.5. Values at or past the bounds are pinned to 0 or 1 above,
                // which also keeps a zero maximum out of this division.
                float value = Mathf.Sqrt(freezing.FreezingCurrentValue / freezing.FreezingMaxValue);
                flashImage.color = flashImage.color.SetAlphaChannel(value);
            }
        }

        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }

        public void Reset()
        {
            // Clearing the ability stops Update from overwriting the zero alpha set below.
            freezing = null;
            flashImage.color = flashImage.color.SetAlphaChannel(0f);
        }
    }
}
