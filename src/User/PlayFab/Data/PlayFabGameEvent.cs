using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    /// <summary>
    /// A game event sent to the backend; args are serialized as given.
    /// </summary>
    [Serializable]
    public class PlayFabGameEvent
    {
        /// <summary>
        /// Key of the event.
        /// </summary>
        public string type;

        /// <summary>
        /// Any additional arguments for the event.
        /// </summary>
        public object args;
    }
}
