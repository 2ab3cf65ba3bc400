using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    /// <summary>
    /// Tunes batching of game events; defaults apply when the config omits a value.
    /// </summary>
    [Serializable]
    public class PlayFabGameEventHandlerConfig
    {
        /// <summary>
        /// Maximum resend count when event fails to be sent.
        /// </summary>
        public int maxRetryCount = 3;

        /// <summary>
        /// Approximate buffer size in bytes. Events will be sent together when buffer achieves this.
        /// </summary>
        public int minBufferSize = 5000;

        /// <summary>
        /// Minimal interval in seconds between sends. Events can be added frequently, but will be
        /// sends only after this interval passes.
        /// </summary>
        public float minInterval = 1.0f;
    }
}
