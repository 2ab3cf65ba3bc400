/*
 * Maps the chosen quality to a named Unity quality level on standalone builds. Init broadcasts the
 * stored quality as a QualityChanged event, so every subscriber, this one included, applies it.
 * Later changes arrive through the same event. Other platforms log a warning and keep the current
 * level.
 */
using System;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.User.Settings.Events;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.User.Settings
{
    public class QualityManager : MonoBehaviour
    {
        private static GameManager GameManager => Singleton<GameManager>.Instance;
        private static SettingsManager SettingsManager => SettingsManager.Instance;

        private void OnEnable()
        {
            // This manager only reacts to its own Init dispatch if it is enabled before Init is
            // called.
            subscriptions.Add(
                EventBus.Subscribe<QualityChanged>(OnQualityChanged)
            );
        }

        public void Init()
        {
            EventBus.Dispatch(new QualityChanged(SettingsManager.Quality));
        }

        private void OnQualityChanged(QualityChanged e)
        {
            UpdateQuality(e.quality);
        }

        private void UpdateQuality(Quality quality)
        {
            if (GameManager.Platform == Platform.Standalone)
            {
                // The level is found by its name, so Quality.High selects the level named "Steam
                // High" in the project's quality list.
                var index = Array.IndexOf(QualitySettings.names, $"Steam {quality}");
                QualitySettings.SetQualityLevel(index);
                logger.Log("UpdateQuality", "completed", quality, index);
            }
            else
            {
                // On non-standalone platforms quality is handled only by listeners such as the
                // material and post-processing components.
                logger.Warn("UpdateQuality", "ignored", GameManager.Platform);
            }
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }

        private readonly Logger logger = Logger.Create<QualityManager>();

        private readonly Subscriptions subscriptions = new();
    }
}
