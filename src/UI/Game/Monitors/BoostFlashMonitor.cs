/*
 * Shows a flash image while the local player has any boost running. BoostStarted and BoostStopped
 * events adjust a counter, and Update enables the image whenever the counter is above zero.
 * Enabling the component or calling Reset sets the counter back to zero.
 */
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Objects;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Game.Monitors
{
    public class BoostFlashMonitor : MonoBehaviour, IResettable
    {
        private Image flashImage;
        private readonly Subscriptions subscriptions = new Subscriptions();

        private int boostCount;

        private void Awake()
        {
            flashImage = GetComponent<Image>();
            subscriptions.Add(EventBus.Subscribe<BoostStarted>(args => OnBoostChanged(true, args.character)))
                         .Add(EventBus.Subscribe<BoostStopped>(args => OnBoostChanged(false, args.character)));
        }

        private void OnEnable()
        {
            // Enabling clears the count, so boosts that started before the component was disabled
            // leave no flash.
            Reset();
        }

        private void OnBoostChanged(bool started, GameObject character)
        {
            SpawnedCharacter spawnedCharacter = SpawnManager.Instance.GetCharacter(character);
            // Events for other characters, or a start for a dead local player, leave the count
            // unchanged; a stop still counts, so a boost that ends after death takes the flash away.
            if (spawnedCharacter == null || !spawnedCharacter.IsLocalPlayer || started && spawnedCharacter.Player.IsDead())
                return;

            // A count rather than a flag keeps overlapping boosts correct: start, start, stop
            // leaves 1, so the flash stays until the second stop.
            boostCount += started ? 1 : -1;
        }

        private void Update()
        {
            flashImage.enabled = boostCount > 0;
        }

        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }

        public void Reset()
        {
            boostCount = 0;
        }
    }
}
