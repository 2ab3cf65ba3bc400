/*
 * Enables the post-processing layer and volume on this object only at High quality and disables
 * them at every other level. Components are fetched in Awake, which runs before OnEnable, so the
 * first update already has them. While enabled, the component applies the current setting at once
 * and then follows QualityChanged events; OnDisable drops that subscription.
 */
using ElteVan.Mimicry.User.Settings.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace ElteVan.Mimicry.User.Settings
{
    public class CameraPostProcessing : MonoBehaviour
    {
        private void Awake()
        {
            postProcessLayer = GetComponent<PostProcessLayer>();
            postProcessVolume = GetComponent<PostProcessVolume>();
        }

        private void OnEnable()
        {
            subscriptions.Add(
                EventBus.Subscribe<QualityChanged>(args => UpdatePostProcessing(args.quality))
            );
            // The event only arrives on later changes, so the stored quality is applied here to
            // match the state at enable time.
            UpdatePostProcessing(SettingsManager.Instance.Quality);
        }

        private void UpdatePostProcessing(Quality quality)
        {
            var enabled = quality == Quality.High;
            postProcessLayer.enabled = enabled;
            postProcessVolume.enabled = enabled;
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }

        private PostProcessLayer postProcessLayer;
        private PostProcessVolume postProcessVolume;

        private readonly Subscriptions subscriptions = new();
    }
}
