using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Markers
{
    /// <summary>
    /// A map marker of an object; while a marker camera is set (the map is open) it turns to face
    /// that camera.
    /// </summary>
    public class Marker : MonoBehaviour
    {
        // Fields

        private ISubscription subscription;
        private Camera markerCamera;

        // Methods

        private void Awake()
        {
            subscription = EventBus.Subscribe<MarkerCameraChanged>(e => markerCamera = e.camera);
        }

        private void LateUpdate()
        {
            if (markerCamera)
            {
                transform.rotation = markerCamera.transform.rotation;
            }
        }

        private void OnDestroy()
        {
            subscription.Unsubscribe();
        }
    }
}
