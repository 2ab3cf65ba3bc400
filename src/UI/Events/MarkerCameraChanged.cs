using ElteVan.Mimicry.Utility.Events;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>The camera that markers follow changed; null means the main camera.</summary>
    public class MarkerCameraChanged : IEvent
    {
        public readonly Camera camera;

        public MarkerCameraChanged(Camera camera)
        {
            this.camera = camera;
        }
    }
}
