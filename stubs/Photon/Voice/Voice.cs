// Stand-in for Photon Voice (Photon.Voice.Unity, Photon.Voice.PUN): plain stand-in, no audio; components keep their settings.
using UnityEngine;

namespace Photon.Voice.Unity
{
    public class Recorder : MonoBehaviour
    {
        public enum MicType
        {
            Unity,
            Photon
        }

        public bool TransmitEnabled { get; set; }
        /// <summary>
        /// Always false in this stub, as no audio is recorded; Photon reports whether the recorder
        /// is sending voice right now.
        /// </summary>
        public bool IsCurrentlyTransmitting => false;
        public bool VoiceDetection { get; set; }
        public float VoiceDetectionThreshold { get; set; }
        public MicType MicrophoneType { get; set; }
        public bool StopRecordingWhenPaused { get; set; }

        public void SetAndroidNativeMicrophoneSettings(bool aec, bool automaticGainControl, bool noiseSuppression)
        {
        }
    }

    public class Speaker : MonoBehaviour
    {
        /// <summary>
        /// Always false here; Photon's Speaker reports whether it is playing received voice.
        /// </summary>
        public bool IsPlaying => false;
    }

    public class WebRtcAudioDsp : MonoBehaviour
    {
        public bool Bypass { get; set; }
        public bool AEC { get; set; }
        public bool AecHighPass { get; set; }
        public int ReverseStreamDelayMs { get; set; }
        public bool AGC { get; set; }
        public int AgcCompressionGain { get; set; }
        public int AgcTargetLevel { get; set; }
        public bool HighPass { get; set; }
        public bool NoiseSuppression { get; set; }
        public bool VAD { get; set; }
    }

    public class VoiceConnection : MonoBehaviour
    {
        private Recorder primaryRecorder;

        /// <summary>
        /// When none is assigned, the recorder (with its DSP) on this object is used, added if missing.
        /// </summary>
        public Recorder PrimaryRecorder
        {
            get
            {
                if (primaryRecorder == null)
                {
                    primaryRecorder = GetComponent<Recorder>() ?? gameObject.AddComponent<Recorder>();
                    if (primaryRecorder.GetComponent<WebRtcAudioDsp>() == null)
                    {
                        primaryRecorder.gameObject.AddComponent<WebRtcAudioDsp>();
                    }
                }
                return primaryRecorder;
            }
            set => primaryRecorder = value;
        }

        /// <summary>
        /// Does nothing in this stub; Photon's version disconnects the voice client.
        /// </summary>
        public void Disconnect()
        {
        }
    }
}

namespace Photon.Voice.PUN
{
    public class PunVoiceClient : Unity.VoiceConnection
    {
        private static PunVoiceClient instance;

        /// <summary>
        /// The scene's client, or a new one kept across scene loads when there is none.
        /// </summary>
        public static PunVoiceClient Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<PunVoiceClient>(true);
                }
                if (instance == null)
                {
                    instance = new GameObject(nameof(PunVoiceClient)).AddComponent<PunVoiceClient>();
                    DontDestroyOnLoad(instance.gameObject);
                }
                return instance;
            }
        }
    }

    public class PhotonVoiceView : MonoBehaviour
    {
    }
}
