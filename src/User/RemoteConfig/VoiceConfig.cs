/*
 * Serializable voice chat settings with default values. They nest a WebRTC settings block whose
 * flags and integer levels start at the values in its initializers.
 */
using System;

namespace ElteVan.Mimicry.User.RemoteConfig
{
    [Serializable]
    public class VoiceConfig
    {
        public bool pausing;
        public bool androidHW = true;
        public bool vd = true;
        /// <summary>
        /// Starts as a fresh instance, so a newly constructed VoiceConfig has a non-null WebRTC
        /// block.
        /// </summary>
        public WebRTCSettings webRTC = new();
    }
    
    [Serializable]
    public class WebRTCSettings
    {
        public bool enabled = true;
        public bool aec = true;
        public bool aecHighPass = false;
        public int aecDelay = 120;
        public bool agc = true;
        public int agcGain = 9;
        public int agcLevel = 3;
        public bool ns = true;
        public bool highPass = false;
        public bool vad = true;
    }
}
